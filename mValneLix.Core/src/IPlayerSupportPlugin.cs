/*
 * Describes a disposable player plugin that takes a Windows Forms control in Init, exposes its
 * current track and signals track changes.
 */
using System;

namespace mValneLix.Core {
  public interface IPlayerSupportPlugin : IDisposable {
    string Name { get; }

    void Init(System.Windows.Forms.Control syncObject);

    event EventHandler OnTrackChanged;

    bool IsPlaying();

    TrackInfo Track { get; set; }
  }
}
