/*
 * Clones mainCamera's settings onto this camera, then changes its layer and culling mask and draws
 * it one depth later.
 */
using UnityEngine;

public class UtilBattle3DUICamera : MonoBehaviour
{
    public Camera mainCamera;

    void Awake()
    {
        var _camera = this.GetComponent<Camera>();
        _camera.CopyFrom(this.mainCamera);

        _camera.gameObject.layer = 9;
        _camera.cullingMask = 512;
        _camera.depth += 1;
    }
}
