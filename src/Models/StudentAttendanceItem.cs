/*
 * Bindable row for one student on an attendance sheet. Only AttCode and Remarks raise change
 * notifications; the other plain properties raise none. Every colour and flag property is computed
 * from AttCode, so the AttCode setter re-announces all of them and a bound row can repaint when
 * its code changes.
 */
using System.ComponentModel;
using Microsoft.Maui.Graphics;

namespace maui_welletia.Models
{
    public class StudentAttendanceItem : INotifyPropertyChanged
    {
        /// <summary>
        /// Starts null, which every colour switch treats like any unmatched code, so a new row
        /// shows the default colours while all three Is flags report false.
        /// </summary>
        private string _attCode;
        private string _remarks;

        public string RollNumber { get; set; }
        public string RegNo { get; set; }
        public string CandidateName { get; set; }
        public string FatherName { get; set; }
        public string StuMobileNo { get; set; }
        public string Stat { get; set; }

        public string AttCode
        {
            get => _attCode;
            set
            {
                // Assigning the same code raises nothing, so rebinding an unchanged value does not
                // refresh the row.
                if (_attCode != value)
                {
                    _attCode = value;
                    OnPropertyChanged(nameof(AttCode));
                    // The derived properties have no setters of their own, so each must be named
                    // here; an AttCode-based property left off this list would keep showing its
                    // old value.
                    OnPropertyChanged(nameof(StatusColor));
                    OnPropertyChanged(nameof(RowBackgroundColor));
                    OnPropertyChanged(nameof(RowBackgroundColorDark));
                    OnPropertyChanged(nameof(RowTextColor));
                    OnPropertyChanged(nameof(RowTextColorDark));
                    OnPropertyChanged(nameof(RowSubTextColor));
                    OnPropertyChanged(nameof(RowSubTextColorDark));
                    OnPropertyChanged(nameof(IsPresent));
                    OnPropertyChanged(nameof(IsAbsent));
                    OnPropertyChanged(nameof(IsLeave));
                }
            }
        }
        public string Remarks
        {
            get => _remarks;
            set
            {
                if (_remarks != value)
                {
                    _remarks = value;
                    OnPropertyChanged(nameof(Remarks));
                }
            }
        }

        // Status color
        public string StatusColor => AttCode switch
        {
            "A" => "#EF4444", // red
            "L" => "#F59E0B", // amber
            _ => "#22C55E"   // green
        };

        // Row background: light tint in light mode, dark tint in dark mode
        public string RowBackgroundColor => AttCode switch
        {
            "A" => "#FEF2F2",
            "L" => "#FFFBEB",
            _ => "Transparent"
        };
        /// <summary>
        /// Dark-mode counterparts of the light properties; the model computes both and leaves the
        /// choice between them to the binding.
        /// </summary>
        public string RowBackgroundColorDark => AttCode switch
        {
            "A" => "#3B1515",
            "L" => "#3B2F0A",
            _ => "Transparent"
        };

        // Text colors per state
        public string RowTextColor => AttCode switch
        {
            "A" => "#991B1B",
            "L" => "#92400E",
            _ => "#1E293B"
        };
        public string RowTextColorDark => AttCode switch
        {
            "A" => "#FCA5A5",
            "L" => "#FCD34D",
            _ => "#F1F5F9"
        };
        public string RowSubTextColor => AttCode switch
        {
            "A" => "#DC2626",
            "L" => "#D97706",
            _ => "#94A3B8"
        };
        public string RowSubTextColorDark => AttCode switch
        {
            "A" => "#F87171",
            "L" => "#FBBF24",
            _ => "#64748B"
        };

        /// <summary>
        /// Exact, case-sensitive matches: a null or other code such as "p" makes all three false,
        /// while the switches above still take their default branch, so IsPresent can be false on a
        /// green row.
        /// </summary>
        public bool IsPresent => AttCode == "P";
        public bool IsAbsent => AttCode == "A";
        public bool IsLeave => AttCode == "L";

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raised on whatever thread set the property, with no dispatching; with no subscribers the
        /// null-conditional call does nothing.
        /// </summary>
        protected void OnPropertyChanged(string name) =>
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
    }

}
