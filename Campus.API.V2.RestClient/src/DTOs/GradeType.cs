namespace Campus.API.V2.RestClient.DTOs
{
    /// <summary>
    /// Grade type
    /// </summary>
    public enum GradeType
    {
        /// <summary>
        /// Unknown is 0 and is what an unset grade type becomes.
        /// </summary>
        Unknown,
        /// <summary>
        /// In 0-100 percent
        /// </summary>
        Percent,
        /// <summary>
        /// from 2 (УС)-5 (ГС)
        /// </summary>
        Uspgs,

        /// <summary>
        /// from 1 (незадовільно)-10 (відмінно)"
        /// </summary>
        Usgpas,

        /// <summary>
        /// from 1 (дуже погано) - 12 (відмінно), 15 is possible
        /// </summary>
        Ipgs,

        /// <summary>
        /// CommentOnly carries no numeric scale, unlike the scales above.
        /// </summary>
        CommentOnly,
    }
}
