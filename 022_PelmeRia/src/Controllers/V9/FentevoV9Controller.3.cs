namespace PelmeRia.Controllers.V9
{
    public partial class FentevoV9Controller
    {
        public FentevoV9Controller(int id) : base(id)
        {
        }
    }
}
