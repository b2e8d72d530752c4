using System;

namespace maui_welletia.Models
{
    public class StaffClassDetail
    {
        public int Id { get; set; }
        public string Class { get; set; }
        public string Section { get; set; }
        public decimal Fee { get; set; }

        //  Computed — returns true only if Section contains "Marked"
        public bool IsMarked =>
            Section != null &&
            Section.Contains("Marked", StringComparison.OrdinalIgnoreCase);

        //  Dot colour — computed in C#, no converter needed
        public string StatusDotColor => IsMarked
            ? "#22C55E"    // green  — attendance done
            : "#EF4444";   // red    — not done

        //  Text colour — computed in C#, no converter needed
        public string SectionTextColor => IsMarked
            ? "#16A34A"    // dark green text
            : "#94A3B8";   // grey text
    }
}
