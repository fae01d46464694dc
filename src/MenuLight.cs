/*
 * Keeps the menu light over the main camera at z = 0 each frame and eases its intensity, range and
 * color toward targets that SetupLight replaces. Halo and particle objects follow the selected
 * quality preset at start and on each quality change event.
 */
using UnityEngine;

public class MenuLight : MonoBehaviour {

    /// <summary>
    /// Set in Awake, so the most recently awakened light is the one other code reaches.
    /// </summary>
    public static MenuLight instance;

    public Collider sceneCollider;

    public Vector3 offset;
    public Vector3 selectionOffset;

    public GameObject halo;
    public Renderer backgroundPlane;
    public GameObject[] particleFx;

    Vector3 customOffset, customSelectionOffset;
    Vector3 startPosition, targetPosition, lockedPosition;

    public float selectionIntensity;
    float startIntensity, targetIntensity;
    float targetRange;
    Color targetColor;

    float lockTimer = 0f;

    void Awake() {
        instance = this;
        startPosition = transform.position;
        // The light eases to its start intensity until SetupLight asks for another.
        targetIntensity = startIntensity = light.intensity;
        targetRange = light.range;
        targetColor = light.color;

        halo.SetActive(QualityManager.selected.renderMenuHalo);
        foreach(GameObject go in particleFx) {
            go.SetActive(QualityManager.selected.renderMenuParticles);
        }

        // Removed again in OnDestroy so the static event holds no destroyed light.
        QualityManager.EventQualityChanged += EvQualityChanged;
    }

    void OnDestroy() {
        QualityManager.EventQualityChanged -= EvQualityChanged;
    }

    void Update() {
        if(Camera.main) {            
            targetPosition = Camera.main.transform.position;
            targetPosition.z = 0f;

            transform.position = targetPosition;

            // Moves 8% of the remaining gap per frame, not scaled by frame time; intensity 1
            // toward 2 gives 1.08, then about 1.154.
            light.intensity = Mathf.Lerp(light.intensity, targetIntensity, 0.08f);
            light.range = Mathf.Lerp(light.range, targetRange, 0.08f);
            light.color = Color.Lerp(light.color, targetColor, 0.08f);
        }
    }

    /// <summary>
    /// The offsets are only stored; color, intensity and range go through the shorter overload.
    /// </summary>
    public void SetupLight(Color color, float intensity, float range, Vector3 custom_offset, Vector3 selection_offset) {

        customOffset = custom_offset;
        customSelectionOffset = selection_offset;

        SetupLight(color, intensity, range);
    }

    public void SetupLight(Color color, float intensity, float range) {
        targetColor = color;
        targetIntensity = intensity;
        targetRange = range;
    }

    void EvQualityChanged() {
        halo.SetActive(QualityManager.selected.renderMenuHalo);
        foreach(GameObject go in particleFx) {
            go.SetActive(QualityManager.selected.renderMenuParticles);
        }
    }
}
