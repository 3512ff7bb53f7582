namespace GFCConversionConst
{
    /// <summary>
    /// The sub-type proxies of the conversion. Only named as the target of a using alias; no
    /// member is used, so it has none.
    /// </summary>
    public enum GFCSubTypeProxy
    {
    }
}
