/*
 * Carries the address of a clicked link whose text starts with http.
 */
using System;

namespace VentureLibrary.Classes
{
  public class LaunchUriEventArgs : EventArgs
  {
        public Uri Uri { get; set; }
  }
}
