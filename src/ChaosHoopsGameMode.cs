/*
 * A game mode that sends each hoop in at a random tilt between -30 and 29 degrees and a random
 * height, sliding it from off-screen to a random x on the current side. That x range widens toward
 * the centre as more hoops are created. Removal follows the usual slide-out, but it also clears
 * the tilt. The direction, isGameOver and currentHoop state comes from the base mode.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ChaosHoopsGameMode : NormalLikeWithoutMultGameMode
{
    int hoopCount = 0;

    protected override void CreateHoop()
    {
        if (isGameOver)
            return;

        bool dirIsLeft = direction == DIRECTION_LEFT;
        Hoop hoop = dirIsLeft ? HoopsManager.instance.GetNextLeft() : HoopsManager.instance.GetNextRight();
        hoop.gameObject.SetActive(true);

        hoop.transform.position = new Vector3(dirIsLeft ? -8.5f : 8.5f, Random.Range(-1f, 4f), 0);
        
        // Unity's integer Random.Range overload excludes its maximum, so this yields a whole
        // number from -30 to 29 that is then stored as a float.
        float randomRot = Random.Range(-30, 30);

        Vector3 normalOfRot = Maths.FloatToVector2(randomRot);
        Vector3 pos = hoop.transform.position + normalOfRot * 10;

        hoop.transform.rotation = Quaternion.Euler(new Vector3(0, 0, randomRot));

        hoop.ResetHoop();

        hoop.SetHoopCollider(HoopsManager.instance.HoopNetCollider);

        // The inner bound shrinks by 0.5 for each hoop created. At 0 hoops it is 3.5, at 3 hoops
        // it is 2.0, and from 7 hoops onward it stays at 0. The target range therefore grows from
        // [3.5, 4.5] to [0, 4.5], mirrored when the hoop is on the left.
        float minX = Mathf.Clamp(3.5f - (hoopCount * 0.5f), 0, 3.5f);

        hoop.transform.DOMoveX(dirIsLeft ? Random.Range(-4.5f, -minX) : Random.Range(minX, 4.5f), 0.5f).SetEase(Ease.OutBack);
        currentHoop = hoop;

        hoop.EnableColliders(true);
        
        // The count is taken after the hoop is placed, so the first hoop uses minX 3.5.
        hoopCount++;
    }

    protected override void RemoveHoop(Hoop hoop)
    {
        bool dirIsLeft = hoop.transform.position.x < 0;
        hoop.DisableBorderCollider();

        DOTween.Sequence().AppendInterval(0.7f).AppendCallback(() =>
        {
            hoop.RemoveHoopCollider();
        });

        hoop.transform.DOMoveX(dirIsLeft ? -11 : 11, 0.5f).SetDelay(0.5f).OnComplete(
            () =>
            {
                // The random tilt is cleared once the hoop has left the screen, before the hoop is
                // deactivated.
                hoop.transform.rotation = Quaternion.identity;
                hoop.EnableColliders(false);
                hoop.RemoveHoopCollider();
                hoop.StopBurn();
                
                DOTween.Sequence().AppendInterval(2).AppendCallback(() =>
                {
                    hoop.IsHoopActive = false;
                    hoop.gameObject.SetActive(false);
                });
            });
    }
}
