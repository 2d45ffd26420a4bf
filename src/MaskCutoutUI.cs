/*
 * UI Image that renders with its own copy of the default material, made once, whose stencil
 * comparison is NotEqual so it draws only where the stencil value differs.
 */
using UnityEngine;
using UnityEngine.UI;

public class MaskCutoutUI : Image
{
    private Material _cachedMaterial;

    public override Material materialForRendering
    {
        get
        {
            if (_cachedMaterial == null)
            {
                _cachedMaterial = new Material(base.materialForRendering);
                _cachedMaterial.SetInt("_StencilComp", (int)UnityEngine.Rendering.CompareFunction.NotEqual);
            }

            return _cachedMaterial;
        }
    }
}
