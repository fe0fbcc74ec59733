/*
 * List view whose ScrollToRow only raises ScrollToRowEvent with the row index, leaving any
 * scrolling to subscribers.
 */
using System;
using Xamarin.Forms;

namespace Common.Controls
{
    public class CustomListView : ListView
    {
        public event EventHandler<int> ScrollToRowEvent;



        public void ScrollToRow(int itemIndex)
        {
            this.ScrollToRowEvent?.Invoke(this, itemIndex);
        }

        public CustomListView() : base()
        {
            
        }
    }
}
