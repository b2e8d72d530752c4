using maui_welletia.Models;
using maui_welletia.Services.Messages;

namespace maui_welletia.Views;

public partial class ResultView : ContentPage
{
	 
    
    List<EResultDetails> AttMonthList = new List<EResultDetails>();
    public ResultView(string re)
	{
		InitializeComponent();
        getresult(re);
    }
    public async void getresult(string re)
    {
        string[] result = re.Split(',');
        string admno = result[0].Trim().ToString();
        string branch = result[1].Trim().ToString();
        IMessages iSchoolService = new StuMessages();
        AttMonthList = await iSchoolService.GetStuResultDetails(admno, branch);
        if (AttMonthList == null || AttMonthList.Count == 0)
            return;
        string resultdata = AttMonthList[0].Resulthtml.ToString();
      
        HtmlWebViewSource htmlSource = new HtmlWebViewSource();
        htmlSource.Html = resultdata;
        view.Source = htmlSource;
    }
}
