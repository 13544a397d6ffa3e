/*
 * Holds one track's metadata as settable strings that all start empty; as an EventArgs subclass it
 * can also be passed as event data, Clear resets every field, and IsEmpty checks only artist and
 * title.
 */
using System;

namespace mValneLix.Core {
  public class TrackInfo : EventArgs {
    private string _player = string.Empty;
    public string Player {
      get { return _player; }
      set { _player = value; }
    }

    private string _artist = string.Empty;
    public string Artist {
      get { return _artist; }
      set { _artist = value; }
    }

    private string _title = string.Empty;
    public string Title {
      get { return _title; }
      set { _title = value; }
    }

    private string _lyricsURL = string.Empty;
    public string LyricsURL {
      get { return _lyricsURL; }
      set { _lyricsURL = value; }
    }

    private string _artistPhotoURL = string.Empty;
    public string ArtistPhotoURL {
      get { return _artistPhotoURL; }
      set { _artistPhotoURL = value; }
    }

    private string _lyricsTeaser = string.Empty;
    public string LyricsTeaser {
      get { return _lyricsTeaser; }
      set { _lyricsTeaser = value; }
    }

    private string _fileName = string.Empty;
    public string FileName {
      get { return _fileName; }
      set { _fileName = value; }
    }

    public TrackInfo() { }

    /// <summary>
    /// Resets every field to the empty string rather than null, so the instance can be reused and
    /// IsEmpty reports true afterward.
    /// </summary>
    public void Clear() {
      _player = string.Empty;
      _artist = string.Empty;
      _title = string.Empty;
      _lyricsURL = string.Empty;
      _artistPhotoURL = string.Empty;
      _lyricsTeaser = string.Empty;
      _fileName = string.Empty;
    }

    public bool IsEmpty() {
      // True when either artist or title is null or empty, since setters accept null; a track with
      // only its title set still counts as empty.
      return string.IsNullOrEmpty(_artist) || string.IsNullOrEmpty(Title);
    }
  }
}
