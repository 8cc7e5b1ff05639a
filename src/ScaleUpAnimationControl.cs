using System.Collections;
using UnityEngine;

/// <summary>
/// Grows a widget's root from zero to full scale when it is shown and shrinks it back before it is
/// hidden; the coroutine runs on the behaviour that asks.
/// </summary>
[System.Serializable]
public class ScaleUpAnimationControl
{
    public Transform target;
    public float timeSec = 0.2f;

    private Coroutine animation;

    public void ScaleUp(MonoBehaviour runner)
    {
        target.gameObject.SetActive(true);
        Animate(runner, Vector3.one, false);
    }

    public void ScaleDown(MonoBehaviour runner)
    {
        Animate(runner, Vector3.zero, true);
    }

    private void Animate(MonoBehaviour runner, Vector3 targetScale, bool deactivateAtEnd)
    {
        if (animation != null)
        {
            runner.StopCoroutine(animation);
        }
        animation = runner.StartCoroutine(Scale(targetScale, deactivateAtEnd));
    }

    private IEnumerator Scale(Vector3 targetScale, bool deactivateAtEnd)
    {
        Vector3 startScale = target.localScale;
        float timer = 0;
        while (timer < timeSec)
        {
            timer += Time.deltaTime;
            target.localScale = Vector3.Lerp(startScale, targetScale, timer / timeSec);
            yield return null;
        }
        target.localScale = targetScale;
        animation = null;
        if (deactivateAtEnd)
        {
            target.gameObject.SetActive(false);
        }
    }
}
