/*
 * A Unity movie clip component that also runs in the editor. It sets up custom delegates before
 * reloading. When state caching is on, it stores each object state's vertices transformed by that
 * state's 2x2 linear part; otherwise it clears them.
 */
using UnityEngine;
using GAF.Objects;
using GAFInternal.Core;
using System.Collections.Generic;

namespace GAF.Core
{
    [AddComponentMenu("GAF/GAFMovieClip")]
    [RequireComponent (typeof(GAFObjectsManager))]
    [ExecuteInEditMode]
	public class GAFMovieClip : GAFMovieClipInternal<GAFObjectsManager>
	{
		//--------------------------------------------------------------------------
		//
		//  Overriden methods
		//
		//--------------------------------------------------------------------------

        public override void reload ()
        {
            // Called first, ahead of the base reload.
            GAFCustomDelegateCreator.Init();
            base.reload();
        }

        protected override void setState(ref GAFInternal.Data.GAFObjectStateData _State, Dictionary<uint, GAFInternal.Objects.IGAFObject> _Objects)
        {
            if (settings.cacheStates)
            {
                _State.vertices = new Vector3[4];
                // Only a, b, c and d are written, so the rest stays identity: no translation is
                // applied and z passes through unchanged.
                Matrix4x4 mat = Matrix4x4.identity;
                GAFInternal.Objects.IGAFObjectImpl reference = _Objects[_State.id].impl;
                mat[0, 0] = _State.a;
                mat[0, 1] = _State.c;
                mat[1, 0] = _State.b;
                mat[1, 1] = _State.d;
                for (int i = 0; i < reference.initialVertices.Length; ++i)
                {
                    ref Vector3 v = ref _State.vertices[i];
                    // Gives x' = a*x + c*y and y' = b*x + d*y; for example, a=2, d=1, b=c=0 maps
                    // (1,1,0) to (2,1,0).
                    v = mat.MultiplyPoint3x4(reference.initialVertices[i]);
                }
            }
            else
                _State.vertices = null;
        }
	}
}
