// Stand-in for the GAF player's non-baked clip machinery, declared only as far as the game's own
// GAF/Core/GAFMovieClip.cs (which derives from GAFMovieClipInternal) needs it to compile; the
// game's scenes use baked clips, so none of this runs.
using System.Collections.Generic;
using UnityEngine;
using GAF.Core;
using GAFInternal.Data;
using GAFInternal.Objects;

namespace GAF.Core
{
    public static class GAFCustomDelegateCreator
    {
        public static void Init()
        {
        }
    }
}

namespace GAF.Objects
{
    public class GAFObjectsManager : MonoBehaviour
    {
    }
}

namespace GAFInternal.Core
{
    public class GAFMovieClipInternal<ObjectsManagerType> : MonoBehaviour
    {
        public GAFAnimationSettings settings = new GAFAnimationSettings();

        public virtual void reload()
        {
        }

        protected virtual void setState(ref GAFObjectStateData _State, Dictionary<uint, IGAFObject> _Objects)
        {
        }
    }
}

namespace GAFInternal.Data
{
    public class GAFObjectStateData
    {
        public uint id;
        public float a;
        public float b;
        public float c;
        public float d;
        public Vector3[] vertices;
    }
}

namespace GAFInternal.Objects
{
    public interface IGAFObjectImpl
    {
        Vector3[] initialVertices { get; }
    }

    public interface IGAFObject
    {
        IGAFObjectImpl impl { get; }
    }
}
