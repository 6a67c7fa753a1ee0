/*
 * Adapts a WorkRecord for binding by holding its procedures as MyProcedure items in an observable
 * collection. The constructor copies the scalar fields and wraps each procedure. SetValue later
 * overwrites this instance from another MyWorkRecord, and ClearValue blanks it. Both keep the same
 * collection object, so bound lists see item changes instead of a new source.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Brilenor.Ems.Mobile
{
    public class MyWorkRecord : WorkRecord, INotifyPropertyChanged
    {
        /// <summary>
        /// Initialized here so the constructor can add to it before any setter runs.
        /// </summary>
        private ObservableCollection<MyProcedure> _Procedures = new ObservableCollection<MyProcedure>();
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public void ClearValue()
        {
            this.EmpName = "";
            this.WorkPos = "";
            this.ManOrder = "";
            this.StyleNo = "";
            this.SeriesNo = "";
            this.BundleColor = "";
            this.BundleSize = "";
            this.BundleNo = "";
            this.BundleQty = "";
            // Result is reset to value 0 with an empty message rather than to null.
            this.Result = new Result(0, "");
            this.Procedures.Clear();
        }

        public void SetValue(MyWorkRecord wr)
        {
            this.EmpName = wr.EmpName;
            this.WorkPos = wr.WorkPos;
            this.ManOrder = wr.ManOrder;
            this.StyleNo = wr.StyleNo;
            this.SeriesNo = wr.SeriesNo;
            this.BundleColor = wr.BundleColor;
            this.BundleSize = wr.BundleSize;
            this.BundleNo = wr.BundleNo;
            this.BundleQty = wr.BundleQty;
            this.Result = wr.Result;
            // The collection is cleared and refilled in place. The same MyProcedure objects from
            // wr are added, not copies, so selection changes show in both records.
            this.Procedures.Clear();
            foreach (var p in wr.Procedures)
            {
                this.Procedures.Add(p);
            }
        }

        public MyWorkRecord(WorkRecord wr)
        {
            this.EmpName = wr.EmpName;
            this.WorkPos = wr.WorkPos;
            this.ManOrder = wr.ManOrder;
            this.StyleNo = wr.StyleNo;
            this.SeriesNo = wr.SeriesNo;
            this.BundleColor = wr.BundleColor;
            this.BundleSize = wr.BundleSize;
            this.BundleNo = wr.BundleNo;
            this.BundleQty = wr.BundleQty;
            this.Result = wr.Result;
            wr.Procedures.ForEach(p => this.Procedures.Add(new MyProcedure(p)));
        }


        public ObservableCollection<MyProcedure> Procedures
        {
            get
            {
                return _Procedures;
            }
            // Replacing the collection raises PropertyChanged. Adding or removing items raises
            // only the collection's own change events.
            set
            {
                _Procedures = value;
                OnPropertyChanged("Procedures");
            }
        }
    }
}
