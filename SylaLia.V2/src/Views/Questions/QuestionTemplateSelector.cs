/*
 * Picks the data template for a question item by its question type. Text, audio and image types
 * map to their own settable templates, and anything else maps to DefaultTemplate.
 */
using System;
using SylaLia.V2.ViewModels.Questions;
using Xamarin.Forms;

namespace SylaLia.V2.Views.Questions
{
    public class QuestionTemplateSelector : DataTemplateSelector
    {
        public DataTemplate TextQuestionTemplate { get; set; }
        public DataTemplate ImageQuestionTemplate { get; set; }
        public DataTemplate AudioQuestionTemplate { get; set; }
        public DataTemplate DefaultTemplate { get; set; }

        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            // Only items implementing IQuestionItem are handled. Any other item, including null,
            // falls through to the exception below.
            if (item is IQuestionItem question)
            {
                DataTemplate choice;

                switch (question.QuestionType)
                {
                    case Campus.API.V2.RestClient.DTOs.Schedule.TestQuestionType.Text:
                    {
                        choice = TextQuestionTemplate;
                        break;
                    }
                    case Campus.API.V2.RestClient.DTOs.Schedule.TestQuestionType.Audio:
                    {
                        choice = AudioQuestionTemplate;
                        break;
                    }
                    case Campus.API.V2.RestClient.DTOs.Schedule.TestQuestionType.Image:
                    {
                        choice = ImageQuestionTemplate;
                        break;
                    }
                    // Any question type other than Text, Audio or Image gets DefaultTemplate.
                    default:
                    {
                        choice = DefaultTemplate;
                        break;
                    }
                }
                
                return choice;
            }
            
            // Reached only for items that are not IQuestionItem; the exception names the method,
            // not the offending item.
            throw new ArgumentOutOfRangeException(nameof(OnSelectTemplate));
        }
    }
}
