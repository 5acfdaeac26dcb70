/*
 * Picks the data template for an answer item by checking which answer strategy interface the item
 * implements, and falls back to DefaultTemplate when none match.
 */
using SylaLia.V2.ViewModels.Questions.Answers;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Questions.Answers
{
    public class AnswerTemplateSelector : DataTemplateSelector
    {
        public DataTemplate SingleSelectionAnswerTemplate { get; set; }
        public DataTemplate MultiSelectionAnswerTemplate { get; set; }
        public DataTemplate ChoicesAnswerTemplate { get; set; }
        public DataTemplate TextAnswerTemplate { get; set; }
        public DataTemplate AttachmentsAnswerTemplate { get; set; }
        public DataTemplate DefaultTemplate { get; set; }

        /// <summary>
        /// Checks run top to bottom and the first match wins, so an item that implements both
        /// single and multi selection interfaces gets the single selection template. A null item
        /// matches no check and gets DefaultTemplate.
        /// </summary>
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is ISingleSelectionAnswerStrategy) return SingleSelectionAnswerTemplate;
            if (item is IMultiSelectionAnswerStrategy) return MultiSelectionAnswerTemplate;
            if (item is IChoicesAnswerStrategy) return ChoicesAnswerTemplate;
            if (item is ITextAnswerStrategy) return TextAnswerTemplate;
            if (item is IAttachmentsAnswerStrategy) return AttachmentsAnswerTemplate;
            // Participating attachment strategies share the attachments template.
            if (item is IAttachmentsAnswerParticipatingStrategy) return AttachmentsAnswerTemplate;
            else return DefaultTemplate;
        }
    }
}
