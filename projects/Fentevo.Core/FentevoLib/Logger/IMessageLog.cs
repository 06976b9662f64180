namespace Fentevo.FentevoLib.Logger
{
}
