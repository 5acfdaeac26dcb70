/*
 * A list cell whose contents come entirely from its XAML, which is compiled at build time.
 */
using SylaLia.V2.ViewModels.Questions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Questions
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DefaultQuestionResultCell : ViewCell
    {
        public DefaultQuestionResultCell()
        {
            // Builds the cell's views from that XAML before anything else reads them.
            InitializeComponent();
        }
    }
}
