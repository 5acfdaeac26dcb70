/*
 * Chooses the display template for an attachment-creator item: voice creators get the voice
 * template, every other IAttachmentCreator gets the image template, and any other item throws.
 */
using SylaLia.V2.ViewModels.Attachments;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Attachments
{
    public class AttachmentCreatorTemplateSelector : DataTemplateSelector
    {
        public DataTemplate ImageAttachmentCreatorTemplate { get; set; }
        public DataTemplate VoiceAttachmentCreatorTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (item is IAttachmentCreator attachmentCreator)
            {
                switch (attachmentCreator)
                {
                    case VoiceAttachmentCreator _:
                        return VoiceAttachmentCreatorTemplate;

                    // Any creator type without its own case here, not only image creators, falls
                    // back to the image template.
                    default:
                        return ImageAttachmentCreatorTemplate;
                }
            }

            // A null item also reaches this line, because the type test above fails for null.
            throw new System.ArgumentOutOfRangeException(nameof(OnSelectTemplate));
        }
    }
}
