/*
 * Wraps a TCategory for display, exposing its TermName as ProductName and its TermID as TypeID,
 * plus a settable background color that raises no change notification.
 */
using RentaVik.Models;

namespace RentaVik.ViewModels
{
    class TermViewModel
    {
        TCategory _room;

        public TermViewModel(TCategory room)
        {
            _room = room;
        }

        public string ProductName { get { return _room.TermName; } }

        public int TypeID { get { return _room.TermID; } }

        public Color ItemBColor { get; set; }

        public TCategory Room { get { return _room; } }
    }
}
