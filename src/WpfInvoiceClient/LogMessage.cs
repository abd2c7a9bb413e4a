/*
 * Holds one log row as a string array for display.
 */
namespace WpfInvoiceClient
{
  public class LogMessage
  {
    public string[] Str
    {
      get;
      set;
    }
  }
}
