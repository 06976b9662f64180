namespace Fentevo.WelvoZa.Logger
{
}
