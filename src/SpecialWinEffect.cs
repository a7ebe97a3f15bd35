/*
 * Plays a win burst on a mesh. The mesh grows from its starting scale to MaxScale with an elastic
 * ease and spins by FinalRotation degrees. One second later its material alpha fades to zero, then
 * all tweens stop and the object deactivates. Start creates the three tweens, records the starting
 * scale and alpha, and hides the object until PlayEffect is called.
 */
using UnityEngine;

public class SpecialWinEffect : MonoBehaviour {
    public Renderer Mesh;
    public float MaxScale = 2.0f;
    public float ScaleUpSpeed = 1.0f;
    public float RotationSpeed = 1.0f;
    public float AlphaSpeed = 0.5f;
    public int FinalRotation;

    private ScaleTween _scaleTween;
    private RotateTween _rotateTween;
    private Vector3 _minScale;
    private Vector3 _maxScale;
    private ValueToTween _alphaTween;
    private Color _materialColor;
    private float _startAlpha;
    private float _currentAlpha;

    private void Start() {
        _scaleTween = gameObject.AddComponent<ScaleTween>();
        _rotateTween = gameObject.AddComponent<RotateTween>();
        _alphaTween = gameObject.AddComponent<ValueToTween>();
        

        _alphaTween.OnValueChanged = UpdateAlpha;
        _alphaTween.OnTweenComplete = FadeComplete;


        // Z stays at 1, so only x and y grow.
        _maxScale = new Vector3(MaxScale, MaxScale, 1.0f);
        _minScale = transform.localScale;

        _materialColor = Mesh.material.color;
        // The starting alpha is kept so PlayEffect can restore it after a fade has left the color
        // at zero.
        _startAlpha = _materialColor.a;

        gameObject.SetActive(false);
    } //private void Start() 

    private void TestEffect() {
        gameObject.SetActive(true);
        transform.localScale = _maxScale;
        // Re-arms itself as the rotation's completion callback, so each finished rotation starts
        // another one at full scale.
        _rotateTween.OnTweenComplete = TestEffect;
        _rotateTween.Play(new Vector3(0, -30, transform.localEulerAngles.z + FinalRotation), RotationSpeed, Easing.EaseType.EaseInBack);
    } //private void TestEffect() 

    public void PlayEffect() {
        // _materialColor still holds the alpha from the last fade, so it is reset before the mesh
        // shows again.
        _materialColor.a = _startAlpha;
        Mesh.material.color = _materialColor;
        transform.localScale = _minScale;
        gameObject.SetActive(true);
        ScaleUp();
        // Rotates about z by FinalRotation from the current angle, with x held at 0 and y at -30.
        _rotateTween.Play(new Vector3(0, -30, transform.localEulerAngles.z + FinalRotation), RotationSpeed, Easing.EaseType.EaseInBack);
    } //public void PlayEffect() 

    private void ScaleUp() {
        _scaleTween.Play(_maxScale, ScaleUpSpeed, Easing.EaseType.EaseOutElastic);
        // The fade is scheduled by name after a fixed second, independent of ScaleUpSpeed.
        Invoke("FadeOut", 1.0f);
    } //private void ScaleUp() 

    private void FadeOut() {
        // If the object is no longer active in the hierarchy, the fade tween is skipped: alpha
        // goes straight to 0 and cleanup runs.
        if (!gameObject.activeInHierarchy) {
            UpdateAlpha(0);
            FadeComplete();
            return;
        }
        _alphaTween.Play(_startAlpha, 0f, AlphaSpeed, Easing.EaseType.EaseInBack);
    } //private void FadeOut() 

    private void UpdateAlpha(float currentvalue) {
        _materialColor.a = currentvalue;
        Mesh.material.color = _materialColor;
    } //private void UpdateAlpha(float currentvalue) 

    private void FadeComplete() {
        // Stops all three tweens so none keeps driving the hidden object.
        _rotateTween.Stop();
        _scaleTween.Stop();
        _alphaTween.Stop();
        gameObject.SetActive(false);
    } //private void FadeComplete() 
}
