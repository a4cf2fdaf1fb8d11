/*
 * Eases a Cinemachine orthographic camera's size each frame so the visible world width approaches
 * desiredWorldWidth whatever the screen aspect.
 */
using Cinemachine;
using UnityEngine;

[RequireComponent(typeof(CinemachineVirtualCamera))]
public class PlayerCamera : MonoBehaviour
{
    public float desiredWorldWidth = 10;
    public float lerpSpeed = 2;


    CinemachineVirtualCamera _vCam;

    public enum ScaleMode { MatchWidth, MatchHeight }

    private void Awake()
    {
        _vCam = this.GetComponent<CinemachineVirtualCamera>();
    }


    private void Update()
    {
        _vCam.m_Lens.OrthographicSize = Mathf.Lerp(_vCam.m_Lens.OrthographicSize, CalculateCameraSize(), Time.deltaTime * lerpSpeed);
    }

    public float CalculateCameraSize()
    {
        var currentAspect = Screen.width / (float)Screen.height;
        // Orthographic size is half the view height, so width = 2 × size × aspect; width 10 at
        // 1920×1080 gives 10 / (2 × 1.778) ≈ 2.81.
        return desiredWorldWidth / (2 * currentAspect);
    }
}
