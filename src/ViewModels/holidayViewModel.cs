/*
 * Bindable holiday list: constructing the model starts an async load from the holiday service, and
 * the result arrives later through the HolidayList setter, which notifies bindings.
 */
using maui_welletia.Models;
using maui_welletia.Services.HolidayList;
using System;
using System.Collections.Generic;
using UIMock;
namespace maui_welletia.ViewModels
{
    public class holidayViewModel : BaseViewModel
    {
        public List<Holidays> _holidayList;
        public List<Holidays> HolidayList
        {
            get
            {
                return _holidayList;
            }
            set
            {

                // Reference check only; assigning the same list instance raises no notice.
                if (_holidayList == value)
                    return;
                _holidayList = value;
                OnPropertyChanged(nameof(HolidayList));

            }
        }

        public holidayViewModel()
        {
            InitList();
        }
        /// <summary>
        /// async void, so the constructor returns before data arrives; HolidayList stays null until
        /// then, and a non-success reply yields null, which leaves it null.
        /// </summary>
        public async void InitList()
        {
            HolidayList = await new HolidayService().GetHolidays();
        }
    }
}
