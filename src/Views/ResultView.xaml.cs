/*
 * Shows a student result: splits an id pair, fetches result details through the messages service,
 * and renders the first record's HTML in the page's web view, started unawaited from the
 * constructor.
 */
using maui_welletia.Models;
using maui_welletia.Services.Messages;

namespace maui_welletia.Views;

public partial class ResultView : ContentPage
{
	 
    
    List<EResultDetails> ResultDetails = new List<EResultDetails>();
    public ResultView(string ids)
	{
		InitializeComponent();
        getresult(ids);
    }
    public async void getresult(string ids)
    {
        // Input needs at least two comma-separated parts, e.g. "12, 4" gives resultId "12" and
        // classId "4"; one part throws.
        string[] result = ids.Split(',');
        string resultId = result[0].Trim();
        string classId = result[1].Trim();
        IMessages iSchoolService = new StuMessages();
        ResultDetails = await iSchoolService.GetStuResultDetails(resultId, classId);
        // With no details, the web view keeps its previous source.
        if (ResultDetails == null || ResultDetails.Count == 0)
            return;
        string resultdata = ResultDetails[0].Resulthtml.ToString();
      
        HtmlWebViewSource htmlSource = new HtmlWebViewSource();
        htmlSource.Html = resultdata;
        view.Source = htmlSource;
    }
}
