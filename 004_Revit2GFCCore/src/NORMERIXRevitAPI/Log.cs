namespace NORMERIXRevitAPI
{
    /// <summary>
    /// The add-in's log. The code names it only in a using alias and calls none of its members.
    /// </summary>
    public static class Log
    {
    }
}
