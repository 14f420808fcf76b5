/*
 * At startup, gives this object's renderer and each direct child's renderer their own material
 * copy set to the configured render queue.
 */
using UnityEngine;

public class SetRendeQueue : MonoBehaviour 
{
	[SerializeField] int rQueue = 4000;

	void Start () 
	{
		renderer.material.renderQueue = rQueue;

		Transform myTransform = this.transform;
		for(int i=0;i<myTransform.childCount;i++)
		{
			Renderer render = myTransform.GetChild(i).gameObject.renderer;
			if(render != null)
			{
				render.material.renderQueue = rQueue;
			}
		}
	}
}
