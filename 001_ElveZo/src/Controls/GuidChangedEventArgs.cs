/*
 * Event data that holds two strings, the old and the new GUID, filled in by the constructor.
 */
using System;

namespace ElveZo.Controls
{
  public class GuidChangedEventArgs : EventArgs
  {
    public string OldGuid { get; set; }
    public string NewGuid { get; set; }

    public GuidChangedEventArgs(string oldGuid, string newGuid)
    {
      OldGuid = oldGuid;
      NewGuid = newGuid;
    }
  }
}
