/*
 * Empty view model: its constructor does nothing and it holds no state.
 */
namespace maui_welletia.ViewModels
{
    internal class StuAttendanceViewModel
    {
        public StuAttendanceViewModel()
        {

        }
    }
}
