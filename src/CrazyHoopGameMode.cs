/*
 * A game mode in which the active hoop keeps wandering. After it appears off-screen it tweens to a
 * random point on its side, and each finished tween starts the next one. The loop runs until
 * RemoveHoop kills the hoop's tweens and slides it away. Hoop joint physics is turned off when
 * each hoop is created.
 */
using DG.Tweening;
using UnityEngine;

public class CrazyHoopGameMode : NormalLikeWithoutMultGameMode
{
    public float minMoveTime = 0.3f;
    public float maxMoveTime = 1.0f;

    private void MoveHoopToRandomPos()
    {
        if (currentHoop)
        {
            // Any running tween on this transform is stopped first, so that only one movement
            // chain runs at a time.
            currentHoop.transform.DOKill();
            
            // Each leg lasts between minMoveTime and maxMoveTime seconds, and its completion calls
            // this method again. The loop stops only when the tweens are killed or currentHoop is
            // null.
            currentHoop.transform.DOMove(GetRandomPosition(), Random.Range(minMoveTime, maxMoveTime)).SetEase(Ease.OutBack).OnComplete(MoveHoopToRandomPos);
        }
    }
    
    private Vector3 GetRandomPosition()
    {
        bool dirIsLeft = direction == DIRECTION_LEFT;

        // Targets stay 1.5 to 3.5 units from the centre on the current side, at a height from -1
        // to 5.
        if (dirIsLeft)
        {
            return new Vector3(Random.Range(-3.5f, -1.5f), Random.Range(-1f, 5f), 0);
        }

        else
        {
            return new Vector3(Random.Range(1.5f, 3.5f), Random.Range(-1f, 5f), 0);
        }
    }

    protected override void CreateHoop()
    {
        if (isGameOver)
            return;

        bool dirIsLeft = direction == DIRECTION_LEFT;
        Hoop hoop = dirIsLeft ? HoopsManager.instance.GetNextLeft() : HoopsManager.instance.GetNextRight();
        hoop.gameObject.SetActive(true);

        hoop.ResetHoop();

        hoop.DisableJointPhysics();
        
        hoop.transform.position = new Vector3(dirIsLeft ? -8.5f : 8.5f, Random.Range(0f, 5f), 0);
        hoop.SetHoopCollider(HoopsManager.instance.HoopNetCollider);
        // currentHoop has to be set before the move starts, because MoveHoopToRandomPos reads it.
        currentHoop = hoop;
        
        MoveHoopToRandomPos();
        
        hoop.EnableColliders(true);
    }
    
    protected override void RemoveHoop(Hoop hoop)
    {
        // This uses currentHoop rather than the hoop argument, and it stops the wander loop before
        // the slide-out tween is added.
        DOTween.Kill(currentHoop.transform);
        
        bool dirIsLeft = hoop.transform.position.x < 0;
        hoop.DisableBorderCollider();

        DOTween.Sequence().AppendInterval(0.7f).AppendCallback(() =>
        {
            hoop.RemoveHoopCollider();
        });

        hoop.transform.DOMoveX(dirIsLeft ? -11 : 11, 0.5f).SetDelay(0.5f).OnComplete(
            () =>
            {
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
