/*
 * Blends between a fixed set of clips by giving each clip its own AudioSource on one GameObject
 * and scaling each source by a fader weight times a shared volume. All sources play together once
 * Play is called. CrossfadeTo only sets a target, and the caller must call Update with the frame
 * time to move the weights, while HardCutTo sets them at once. Clips not given to the constructor
 * cannot be targets.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class Crossfade {
    readonly Dictionary<AudioClip, AudioSource> sources;
    readonly Dictionary<AudioSource, float> faders;

    AudioClip crossfadeTarget;
    float crossfadeDuration;
    float crossfadeProgress;
    float _volume;
    bool _loop;

    public Crossfade(GameObject audioSourceKeeper, params AudioClip[] clips) {
        sources = new Dictionary<AudioClip, AudioSource>();
        faders = new Dictionary<AudioSource, float>();

        foreach(var clip in clips) {
            var src = audioSourceKeeper.AddComponent<AudioSource>();
            sources[clip] = src;

            src.clip = clip;
            // loop still holds its default false here, so sources start non-looping until loop is
            // set.
            src.loop = loop;

            faders[src] = 0;
        }

        volume = 1f;
    }

    public float volume {
        get { return _volume; }
        set {
            _volume = value;
            UpdateSourceVolume();
        }
    }

    public bool loop {
        get { return _loop; }
        set {
            _loop = value;
            UpdateLoop();
        }
    }

    public void Play() {
        foreach (var src in faders.Keys) {
            src.Play();
        }
    }

    public void HardCutTo(AudioClip target) {
        crossfadeTarget = null;
        crossfadeDuration = 0;
        foreach (var src in faders.Keys.ToList())
            faders[src] = 0;

        // All weights drop to zero and the target's becomes one, so only the target is heard.
        faders[sources[target]] = 1;

        UpdateSourceVolume();
    }

    public void CrossfadeTo(AudioClip target, float duration) {
        crossfadeDuration = duration;
        crossfadeProgress = 0;
        crossfadeTarget = target;
    }

    public void Update(float deltaTime) {
        if(crossfadeTarget != null) {
            // Each frame shifts weights by deltaTime/duration toward the target: with duration 2
            // and 0.5 s frames the step is 0.25, and four frames reach full. A zero duration skips
            // straight to the hard cut.
            if (crossfadeProgress < crossfadeDuration) {
                crossfadeProgress += deltaTime;
                var step = deltaTime / crossfadeDuration;

                foreach (var src in faders.Keys.ToList()) {
                    if (src == sources[crossfadeTarget])
                        faders[src] = Mathf.Min(1f, faders[src] + step);
                    else
                        faders[src] = Mathf.Max(0f, faders[src] - step);
                }

                UpdateSourceVolume();
            }
            else {
                // Ends exactly on the target and clears it, so later Updates do nothing.
                HardCutTo(crossfadeTarget);
            }
        }
    }

    void UpdateSourceVolume() {
        foreach(var src in faders.Keys) {
            src.volume = _volume * faders[src];
        }
    }

    void UpdateLoop() {
        foreach (var src in faders.Keys)
            src.loop = _loop;
    }

}
