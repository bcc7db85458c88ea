namespace Root
{
    /// <summary>
    /// The server's answer to a location request.
    /// </summary>
    [System.Serializable]
    public class CountryInfo
    {
        public string countryCode;
    }
}
