/*
 * Resets the dirt layer for a new cleaning round. It stores the dirt percentage that
 * DirtyPercentage later reports, reloads and clears the paint layer for the given level, resets
 * its dirt state and moss particles, and moves this object and the camera back to their starting
 * positions.
 */
using ixbeZa;

using UnityEngine;

public class DirtyManager : MonoBehaviour
{
    public MobilePaint layer;
    public Camera dirtyCamera;
    
    public float _dirtyPercentage;

    public float DirtyPercentage
    {
        get
        {
            return _dirtyPercentage;
        }
    }


    public void SetupLayers(int dirtyLevel, float dirtyPercentage)
    {
        _dirtyPercentage = dirtyPercentage;

        layer.gameObject.SetActive(true);
        layer.ReadClearingImage(dirtyLevel);
        layer.ClearImage();
        layer.GetComponent<Dirty>().Reset();
        layer.enabled = true;
        layer.mossParticle.Stop();
        this.transform.position = new Vector3(0, 0, -100);
        dirtyCamera.GetComponent<CameraController>().ResetPosition();
    }

    /// <summary>
    /// Called once the layer counts as clean; it reports this to the tank.
    /// </summary>
    public void LayerCelaned()
    {
        Tank.Instance.SetCleaned();
    }
}
