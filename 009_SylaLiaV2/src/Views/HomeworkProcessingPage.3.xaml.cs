using SylaLia.V2.ViewModels;
using SylaLia.V2.ViewModels.Attachments;
using SylaLia.V2.Views.Controls;
using ReactiveUI;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class HomeworkProcessingPage : HeaderPage<HomeworkProcessingVm> {}
}
