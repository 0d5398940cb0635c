/*
 * Carries the text of a clicked link that is not a web address, for display as a message.
 */
using System;

namespace VentureLibrary.Classes
{
  public class ShowMessageEventArgs : EventArgs
  {
    public string Message { get; set; }
  }
}
