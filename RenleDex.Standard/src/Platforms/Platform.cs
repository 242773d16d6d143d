namespace RenleDex.Standard.Platforms
{
    //Enumerates the available platforms for the main application.
  public enum Platform
  {
    /// <summary>
    /// Values are explicit single bits, so renumbering would change any stored or compared values.
    /// </summary>
    XAMARIN = 0x01,
    BLAZOR = 0x02,
  }
}
