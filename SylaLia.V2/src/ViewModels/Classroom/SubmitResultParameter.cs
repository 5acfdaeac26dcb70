/*
 * Carries an optional completion time and whether a mandatory end occurred.
 */
using System;

namespace SylaLia.V2.ViewModels.Classroom
{
    public class SubmitResultParameter
    {
        public DateTimeOffset? CompletedAt { get; set; }

        public bool MandatoryEnded { get; set; }
    }
}
