/*
 * Controls one AudioSource: play starts it only when it is not already playing, stop pauses it,
 * and back stops it and clears its clip so nothing plays until a clip is assigned again.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class playbackOptions : MonoBehaviour
{
    [FormerlySerializedAs("Source")] public AudioSource source;
    public void play()
    {
        if(!source.isPlaying)
        {
    
            source.Play();
        }
    }
    public void stop()
    {
        if(source.isPlaying)
        {
            source.Pause();
        }
    }
    public void back()
    {
        source.Stop();
        source.clip = null;
    }
}
