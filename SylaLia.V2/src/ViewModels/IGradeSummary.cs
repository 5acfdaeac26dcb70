/*
 * Read-only summary of a grade: score, grade text, points text and time spent.
 */
using System;

namespace SylaLia.V2.ViewModels
{
    public interface IGradeSummary
    {
        double Score { get; }
        string Grade { get; }
        TimeSpan TimeSpent { get; }
        string Points { get; }
    }
}
