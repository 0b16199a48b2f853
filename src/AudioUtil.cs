/*
 * Plays one sound at a time through a single AudioStreamPlayer that _Ready creates and adds as a
 * child. Both overloads stop any sound already playing and then start the new one from position 0,
 * so each new request cuts off the previous sound. Exceptions during load or playback are caught
 * and ignored.
 */
using Godot;
using System;

public class AudioUtil : Node
{
    private AudioStreamPlayer _audioPlayer;

    private AudioStreamPlayer2D _audioPlayer2D;

    public override void _Ready()
    {
        _audioPlayer = new AudioStreamPlayer();
        AddChild(_audioPlayer);
    }

    /// <summary>
    /// 播放声音
    /// </summary>
    /// <param name="resPath"></param>
    public void PlayStreamAudio(string resPath)
    {
        // A null or empty path is ignored, and any sound already playing keeps going.
        if (resPath != null && !resPath.Empty())
        {
            // Stopping first keeps a single sound playing at a time, and the stream overload
            // follows the same rule.
            if (_audioPlayer.Playing)
            {
                _audioPlayer.Stop();
            }
            try
            {
                var audio = (AudioStream)GD.Load(resPath);
                _audioPlayer.Stream = audio;
                _audioPlayer.Play(0);
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }

    /// <summary>
    /// 播放声音-stream
    /// </summary>
    /// <param name="stream"></param>
    public void PlayStreamAudio(AudioStream stream)
    {
        if (stream != null)
        {
            if (_audioPlayer.Playing)
            {
                _audioPlayer.Stop();
            }
            try
            {
                _audioPlayer.Stream = stream;
                _audioPlayer.Play(0);
            }
            catch (Exception)
            {
                // ignored
            }
        }
    }
}
