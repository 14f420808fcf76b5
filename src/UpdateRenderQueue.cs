/*
 * An NGUI widget that hands its panel to callback in every LateUpdate while callback is set. It
 * supplies a lazily created Unlit/Texture material and ignores assignments to its material and
 * shader. It emits a single quad whose four vertices all sit at (10000, 10000), so the quad has no
 * area.
 */
using UnityEngine;
using System;

public class UpdateRenderQueue : UIWidget
{
	private Material dummyMaterial;

	public override Material material 
	{
		set
		{
			;
		}
		get
		{
			if (this.dummyMaterial == null) {
				dummyMaterial = new Material(Shader.Find("Unlit/Texture"));
			}
			return dummyMaterial;
		}
	}

	public override Shader shader
	{
		set
		{
			;
		}
		get
		{
			return this.material.shader;
		}
	}

    public Action<UIPanel> callback { private get; set; }

    public override void OnFill (BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
   {
     	verts.Add(new Vector3(10000, 10000));
		verts.Add(new Vector3(10000, 10000));
		verts.Add(new Vector3(10000, 10000));
		verts.Add(new Vector3(10000, 10000));

		uvs.Add(new Vector2(0f, 0f));
		uvs.Add(new Vector2(0f, 1f));
		uvs.Add(new Vector2(1f, 1f));
		uvs.Add(new Vector2(1f, 0f));

		cols.Add(color);
		cols.Add(color);
		cols.Add(color);
		cols.Add(color);
	}

	private void LateUpdate()
	{
		if(this.callback != null)
        {
			this.callback(this.panel);
		}
	}
}
