namespace Dorleria.NetExam.Infrastructure.Common.Enums
{
    /// <summary>
    /// Which picture of an image is wanted. The layers name the same picture differently, so
    /// those names share a value: a request under one is served under another.
    /// </summary>
    public enum EImageType
    {
        /// <summary>
        /// The full-size picture: the catalog's large file, the user image's BigImage.
        /// </summary>
        Large = 0,
        Big = Large,
        BigImage = Large,
        Full = Large,
        /// <summary>
        /// The picture shown by default for a question.
        /// </summary>
        Common = Large,

        /// <summary>
        /// The reduced picture for lists and libraries: the catalog's preview file, the user
        /// image's SmallImage.
        /// </summary>
        Preview = 1,
        Small = Preview,
        SmallImage = Preview,
        Short = Preview
    }
}
