namespace PriroLio
{
    /// <summary>
    /// Holds no members.
    /// </summary>
    public class Class1
    {
    }
}
