namespace NorvaVanUtilities.util
{
    /// <summary>
    /// What a text clip holds; its name is written as the clip attribute's type.
    /// </summary>
    public enum AttributeType
    {
        email,
        url,
        text
    }
}
