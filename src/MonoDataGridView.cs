using System.Windows.Forms;

namespace Программатор_ГМ2
{
    /// <summary>
    /// Mono's DataGridView raises CellStateChanged also for the cell that loses the selection, after
    /// the event of the cell that gains it and with StateChanged None, which .NET never does. The
    /// form's handlers take the cell of the last event as the current one, so this grid passes on
    /// only the events .NET raises. Nothing else changes.
    /// </summary>
    public class MonoDataGridView : DataGridView
    {
        protected override void OnCellStateChanged(DataGridViewCellStateChangedEventArgs e)
        {
            if (e.StateChanged != DataGridViewElementStates.None)
            {
                base.OnCellStateChanged(e);
            }
        }
    }
}
