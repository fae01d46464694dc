/*
 * Keeps this camera's rendering path in step with the selected quality level, through an event
 * subscription that is removed on destroy. Before each render it resets the global shader LOD to
 * the quality value.
 */
using System;
using UnityEngine;

public class CameraLOD : MonoBehaviour
{
    private void Awake()
    {
        camera.renderingPath = QualityManager.selected.renderingPath;
        QualityManager.EventQualityChanged += new Action(this.EvQualityChanged);
    }

    private void EvQualityChanged()
    {
        camera.renderingPath = QualityManager.selected.renderingPath;
    }

    private void OnDestroy()
    {
        QualityManager.EventQualityChanged -= new Action(this.EvQualityChanged);
    }

    private void OnPreRender()
    {
        Shader.globalMaximumLOD = QualityManager.shaderMaximumLOD;
    }
}
