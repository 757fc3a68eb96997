/*
 * Exposes the scene's music and effect players through static methods, so any script can play a
 * clip by enum value without holding a reference. Awake finds the child AudioSources named MX and
 * SFX and copies the inspector clip arrays into static fields, so it must run before any Play
 * call. Each enum's ordinal indexes its array, so array order must follow enum order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AudioHandeler : MonoBehaviour
{
    public AudioClip[] songsIn;
    public AudioClip[] jinglesIn;
    public AudioClip[] effectsIn;

    private static AudioSource mx;
    private static AudioSource sfx;

    public static AudioClip[] songs;
    public static AudioClip[] jingles;
    public static AudioClip[] effects;

    public enum MX{
        HappyCamshaft,
        LonesomeAltinator,
        FourStrokeMachinery,
        TurboDiesel,
        SparkplugDance,
        ColdStart
    }

    public enum JINGLE{
        Lose,
        Win
    }

    public enum SFX{
        Cancel,
        ChangeState,
        Flag1,
        Flag2,
        Flag3,
        Flag4,
        HitWall,
        Hole,
        Movement,
        PushInDirection,
        Rotate,
        Start,
        ANGRY,
        Explosion,
        WaveBack
    }

    /// <summary>
    /// If several instances exist, the last Awake overwrites the shared sources and arrays.
    /// </summary>
    void Awake(){
        //Check children for audio sources
        AudioSource[] audioSources = GetComponentsInChildren<AudioSource>();

        foreach(AudioSource audioSource in audioSources){
            if(audioSource.transform.name.Equals("MX")){
                mx = audioSource;
            }else if(audioSource.transform.name.Equals("SFX")){
                sfx = audioSource;
            }
        }
        songs = songsIn;
        jingles = jinglesIn;
        effects = effectsIn;
    }

    public static void PlayMX(MX clip){
        mx.Stop();
        mx.clip = songs[(int)clip];
        mx.loop = true;
        mx.Play();
    }

    /// <summary>
    /// Uses the same MX source as the music, so it cuts the current song; as a coroutine it ends
    /// only once the jingle stops, letting callers yield on it.
    /// </summary>
    public static IEnumerator PlayJINGLE(JINGLE clip){
        mx.Stop();
        mx.clip = jingles[(int)clip];
        mx.loop = false;
        mx.Play();
        while(mx.isPlaying){
            yield return null;
        }
    }

    /// <summary>
    /// One SFX source serves all effects, so a new effect replaces one still playing.
    /// </summary>
    public static void PlaySFX(SFX clip){
        sfx.clip = effects[(int)clip];
        sfx.Play();
    }
}
