using UnityEngine;

/// <summary>
/// A gun emplacement: its turret turns about the vertical axis toward the ship at _TurnSpeed
/// degrees a second, so the guns mounted on it (inheritRotation) aim at the player.
/// </summary>
public class EnemyCannon : Enemy
{
    public Transform _Turret;
    public float _TurnSpeed = 90.0f;

    public override void Update()
    {
        base.Update();

        if (_Turret && !IsDestroyed && Player.singleton)
        {
            Vector3 vToPlayer = Player.singleton.Position - _Turret.position;
            vToPlayer.y = 0.0f;
            if (vToPlayer.sqrMagnitude > 0.0001f)
            {
                _Turret.rotation = Quaternion.RotateTowards(_Turret.rotation, Quaternion.LookRotation(vToPlayer), _TurnSpeed * Time.deltaTime);
            }
        }
    }
}
