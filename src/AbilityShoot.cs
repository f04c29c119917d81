/*
 * Fires projectiles when the "Shoot" input action is pressed, but only after the reload cooldown
 * has run out. Each shot spawns the projectile at spawnPoint, launches it with this object as
 * shooter and reports the reload time for the player's number through Events.SetReload. Start
 * needs PlayerInput and IPlayer components on this object.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class AbilityShoot : MonoBehaviour
{
    [SerializeField]
    private Projectile projectilePrefab;

    [SerializeField]
    private Transform spawnPoint;

    [SerializeField]
    private float reloadTime = 3;

    private InputAction shootAction;

    private float cooldownTimer;

    private IPlayer player;

    private void Start()
    {
        player = GetComponent<IPlayer>();
        PlayerInput playerInput = GetComponent<PlayerInput>();
        shootAction = playerInput.actions.FindAction("Shoot");
    }

    private void Update()
    {
        // While cooling down, input is ignored completely, so a press during reload is lost rather
        // than queued. With reloadTime 3, the next shot is accepted on the first frame after three
        // seconds of deltaTime have been subtracted.
        if (cooldownTimer > 0)
        {
            cooldownTimer -= Time.deltaTime;
            return;
        }
        
        if(shootAction.WasPressedThisFrame())
        {
            Shoot();
        }
    }

    private void Shoot()
    {
        cooldownTimer = reloadTime;

        var p = Instantiate(projectilePrefab, spawnPoint.position, transform.rotation);
        p.Launch(gameObject);

        Events.SetReload?.Invoke(player.GetPlayerNumber(), cooldownTimer);
    }
}
