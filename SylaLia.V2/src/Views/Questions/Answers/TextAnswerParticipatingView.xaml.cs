/*
 * Tapping toggles keyboard focus on NoteEditor's inner editor and does nothing while it is
 * read-only. Two entry points share this toggle: the tap handler reads Editor.IsFocused directly,
 * while OnTapped queues the check on the main thread and reads NoteEditor.IsFocusedThrottled
 * instead.
 */
using SylaLia.V2.Views.Layouts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace SylaLia.V2.Views.Questions.Answers
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TextAnswerParticipatingView : BaseGrid, IAnswerView, IFocusHelperReceiver
    {
        public TextAnswerParticipatingView()
        {
            InitializeComponent();
        }

        void EditorFocusHelper_OnTapped(object sender, System.EventArgs e)
        {
            if(NoteEditor.Editor.IsReadOnly) return;
            
            if (!NoteEditor.Editor.IsFocused)
            {
                NoteEditor.Editor.Focus();
            }
            else
            {
                NoteEditor.Editor.Unfocus();
            }
        }

        public void OnTapped()
        {
            // The read-only and focus checks run when the queued action executes, not when
            // OnTapped is called.
            Device.BeginInvokeOnMainThread(async () =>
            {
                if(NoteEditor.Editor.IsReadOnly) return;

                if (!NoteEditor.IsFocusedThrottled)
                {
                    NoteEditor.Editor.Focus();
                }
                else
                {
                    NoteEditor.Editor.Unfocus();
                }
            });
        }
    }
}
