/*
 * Sets up one instrument model for viewing: it loads an animation named after the object, turns
 * the model by drag input, and zooms by moving it along local Z. CalcDistanceParameters sets the
 * zoom range from the camera's field of view, the screen aspect and the model's MaxDimension.
 * SetDefaultRotation runs it first, so it must be called before SetScroll or SetValue use that
 * range. Zoom changes are passed to the shared slider as a 0–1 value.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class InstrumentView : MonoBehaviour
    {
    private Animator animator;
    private AnimationClip clip;
    private float minDistance;
    private float maxDistance;
    private float distance;
    private float ratio;

    private readonly Quaternion StartRotation = Quaternion.Euler(313f, 186f, 135f);

    public int NumberInGroup = -1;

    private void OnEnable()
    {
        // The clip path is built from the GameObject's name, so each instrument needs an animation
        // file with the same name.
        clip = Resources.Load<AnimationClip>("Animations/ForInst/" + name);
        animator = gameObject.GetComponent<Animator>();
        if (clip != null)
        {
            // The clip is written into the shared controller before it is copied, so the copy
            // holds this instrument's clip; the shared one keeps it until another instrument
            // overwrites it.
            ViewManager.Instance.OverrideController["Instrument"] = clip;
            AnimatorOverrideController overrideController = Instantiate(ViewManager.Instance.OverrideController);
            if (animator != null) 
            {
                animator.runtimeAnimatorController = overrideController;
                RestartAnimation();
            }
        }
    }

    //метод, проверяющйи наличие анимации
    public bool ExistenceOfAnimation()
    {
        // This returns true whenever an Animator component was found, even if no clip loaded and
        // the controller was not replaced.
        return animator != null;
    }

    //метод запуска проигрывания анимации инструмента
    public void PlayAnimation()
    {
        if (animator != null)
            animator.SetTrigger("inst_trigger");
    }

    //метод сброса анимации инструмента в начальное состояние
    private void RestartAnimation()
    {
        if (animator != null)
            //перебрасывание аниматора на конец клипа для прохождения анимации задом-наперед
            animator.PlayInFixedTime("Instrument_Close", -1, 5f);
    }

    //методы вращения инструмента
    public void SetRotation(float xRot, float yRot)
    {
        transform.Rotate(Vector3.down, xRot, Space.World);
        transform.Rotate(Vector3.right, yRot, Space.World);
    }

    /// <summary>
    /// Same world-axis rotation as SetRotation; callers pass the remaining inertia deltas.
    /// </summary>
    public void EndRotation(float inertionX, float inertionY)
    {
        transform.Rotate(Vector3.down, inertionX, Space.World);
        transform.Rotate(Vector3.right, inertionY, Space.World);
    }

    //метод выставления инструмента в позицию "по умолчанию"
    public void SetDefaultRotation()
    {
        CalcDistanceParameters();
        transform.localRotation = StartRotation;
        SetValue(0.5f);
    }

    //методы вычисления максимального и минимального значений расстояния до инструментов и зума
    private void CalcDistanceParameters()
    {
        float cameraAngle = ViewManager.Instance.MainCamera.fieldOfView;
        float viewRatio = (float)Screen.width / Screen.height;

        // In the "android_vert" scene the ratio is inverted to height/width.
        if (SceneManager.GetActiveScene().name == "android_vert")
        {
            viewRatio = (float)Screen.height / Screen.width;
        }


        // Example: fov 60 at 16:9 (1.778) gives about 33.75 degrees.
        float cameraAngleX = cameraAngle / viewRatio;
        float dimension = DataManager.ViewToModel[this].MaxDimension;
        float angleInRadians = Mathf.Deg2Rad * cameraAngle;

        // Example: dimension 2, fov 60: tan 60° ≈ 1.732, distance1 ≈ 0.577, distance2 = 1, so
        // minDistance = 1.5.
        float distance1 = dimension / (2f * Mathf.Tan(angleInRadians));
        float distance2 = dimension / 2f;

        minDistance = Mathf.Max(distance1, distance2) * 1.5f;

        // With the same numbers, 33.75/2.5 = 13.5°, which gives maxDistance ≈ 4.17. Half-angle
        // 16.875° gives distance ≈ 3.30, but SetDefaultRotation then resets it to lerp(1.5, 4.17,
        // 0.5) ≈ 2.83.
        maxDistance = dimension / (2 * Mathf.Tan(Mathf.Deg2Rad * cameraAngleX / 2.5f));
        distance = dimension / (2 * Mathf.Tan(Mathf.Deg2Rad * cameraAngleX / 2));
    }


    //метод изменения зума колесиком мыши
    public void SetScroll(float _scrollWheel)
    {
        // Positive wheel input moves the model farther away, and the result stays within the
        // computed range.
        distance = Mathf.Clamp(distance + _scrollWheel, minDistance, maxDistance);
        SetValueSliderForThisInstrument();
        SetTransfrorm(distance);
    }

    public void SetValueSliderForThisInstrument()
    {
        SliderForScaleScript.Instance.gameObject.SetActive(true);
        // The distance is turned into a 0–1 position: 0 is minDistance, 1 is maxDistance.
        SliderForScaleScript.Instance.SetValue((distance - minDistance) / (maxDistance - minDistance));
    }

    //метод установки конкретного значения зума(с позиции слайдера)
    public void SetValue(float _value)
    {
        ratio = _value;
        distance = Mathf.Lerp(minDistance, maxDistance, ratio);

        SetTransfrorm(distance);
    }

    //метод выставления дистанции до инструментов 
    private void SetTransfrorm(float _distance)
    {
        // Only Z changes; X and Y keep their current values.
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, _distance);
    }
}
