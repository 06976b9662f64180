/*
 * Declares the two constructors of the V9 controller, which forward the id and an optional status
 * handler to the base class.
 */
using PelmeRia.Manager;

namespace PelmeRia.Controllers.V9
{
    public partial class FentevoV9Controller
    {
        public FentevoV9Controller(int id) : base(id)
        {
        }

        public FentevoV9Controller(int id, EventHandler<FentevoDeviceStatus> statusChanged) : base(id, statusChanged)
        {
        }
    }
}
