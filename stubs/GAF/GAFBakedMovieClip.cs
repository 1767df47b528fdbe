// Stand-in for the GAF animation player's baked clip (GAF.Core): a clip of framesCount frames that
// advances at settings.targetFPS on the engine's simulated clock (Time.deltaTime) while playing,
// and stops at its last frame unless settings.loop is set. Nothing is drawn. Frames are numbered
// from 1.
using System;
using UnityEngine;

// Imported by a game script that uses nothing from it; the marker makes the namespace visible.
namespace GAF
{
    internal static class NamespaceMarker { }
}

namespace GAF.Core
{
    [Serializable]
    public class GAFAnimationSettings
    {
        public uint targetFPS = 30;
        public bool cacheStates;
        public string spriteLayerName = "Default";
        /// <summary>Stand-in setting: restart from frame 1 after the last frame instead of stopping.</summary>
        public bool loop;
    }

    public class GAFBakedMovieClip : MonoBehaviour
    {
        public GAFAnimationSettings settings = new GAFAnimationSettings();

        /// <summary>Stand-in only: how many frames the clip has.</summary>
        public uint framesCount = 150;

        uint frame = 1;
        bool playing;
        float frameTime;

        public uint currentFrameNumber { get { return frame; } }

        public uint getFramesCount()
        {
            return framesCount;
        }

        /// <summary>Length of the clip in seconds: frames / fps.</summary>
        public float duration()
        {
            return (float)framesCount / settings.targetFPS;
        }

        public bool isPlaying()
        {
            return playing;
        }

        public void play()
        {
            playing = true;
        }

        public void pause()
        {
            playing = false;
        }

        public void gotoAndPlay(uint frameNumber)
        {
            frame = Math.Clamp(frameNumber, 1u, Math.Max(framesCount, 1u));
            frameTime = 0f;
            playing = true;
        }

        void Update()
        {
            if (!playing)
                return;
            frameTime += Time.deltaTime;
            float step = 1f / settings.targetFPS;
            while (playing && frameTime >= step)
            {
                frameTime -= step;
                if (frame < framesCount)
                    frame++;
                else if (settings.loop)
                    frame = 1;
                else
                    playing = false;
            }
        }
    }
}
