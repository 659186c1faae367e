/*
 * Drives a 2D player character each frame. It reads keyboard, mouse and the current gamepad, sets
 * horizontal velocity, and runs a jump state machine covering ground, jump, charged double jump
 * and fall. When unlocked, it also handles shooting, portal placing and teleporting. Update calls
 * these in a fixed order, then tints the sprite, pushes queued rumble to GamepadVibrator and
 * prunes destroyed phantom afterimages. The pieces share fields: m_JumpState and the double-jump
 * flags link the jump methods, Time.time stamps gate jumps, shots and tints, and the Rigidbody2D
 * gravity scale is changed while falling or charging and restored on landing.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.InputSystem;

/// <summary>
/// PORTAL_CREATING means the portal button went down and its hold timer is running; placing a
/// portal returns the state to idle.
/// </summary>
enum PortalUsageState
{
    PORTAL_IDLE = 0,
    PORTAL_CREATING
};


/// <summary>
/// DOUBLE_JUMPING_CHARGING holds the player in mid-air until the charge completes or the button is
/// released; DOUBLE_JUMPING then reuses the held-jump logic in Jump.
/// </summary>
enum PlayerJumpState
{
    GROUNDED = 0,
    JUMPING,
    DOUBLE_JUMPING_CHARGING,
    DOUBLE_JUMPING,
    FALLING
};

public class PlayerController : MonoBehaviour
{
    private SpriteRenderer m_SpriteRenderer;

    private Rigidbody2D m_RigidBody2D;

    private GamepadVibrator m_GamepadVibrator;

    /// <summary>
    /// Refreshed from Gamepad.current at the start of each Update; null when no gamepad is
    /// connected.
    /// </summary>
    private Gamepad m_PlayerGamepad = null;
    
    ///////////////////////////////////////////////////
    [Header("Movement"), Tooltip("How fast the player moves at full speed.")]
    public float m_flPlayerMoveSpeed = 8.5f;
    
    /// <summary>
    /// A stick deflection below this on an axis is ignored, both for movement and for aiming.
    /// </summary>
    private float m_flDeadZone = 0.25f;

    [Header("Unlocks"), Tooltip("Has the player unlocked double jumping?")]
    public bool m_bHasUnlockedDoubleJump;
    [Tooltip("Has the player unlocked shooting?")]
    public bool m_bHasUnlockedShooting;
    [Tooltip("Has the player unlocked Portals?")]
    public bool m_bHasUnlockedPortals;
    
    ///////////////////////////////////////////////////
    [Header("Jumping"), Tooltip("How far down from the center of the player to check for ground.")]
    public float m_flRaycastDownwardsDistance = 0.525f;
    [Tooltip("How long it takes for the player to reach the peak of their jump by holding down the button.")]
    public float m_flPeakJumpDuration = 0.35f;
    [Tooltip("Initial jump force to use when kicking off the ground for a jump")]
    public float m_flInitialJumpForce = 450.0f;
    [Tooltip("Jump force to use while holding donwn jump.")]
    public float m_flJumpForce = 300.0f;
    [Tooltip("How long to queue up a jump action before it is forgotten.")]
    public float m_flRememberJumpRequestDuration = 0.25f;
    /// <summary>
    /// Jump buffer: it is set to m_flRememberJumpRequestDuration whenever jump input triggers and
    /// is counted down each frame. While it is still non-negative, touching ground starts a jump
    /// without a new press.
    /// </summary>
    private float m_flJumpRequestTimer;
    
    /// <summary>
    /// Minimum gap between two jump starts, enforced through m_flNextJumpTime.
    /// </summary>
    private float m_flJumpDelay = 0.15f;

    private float m_flNextJumpTime = 0.0f;
    /// <summary>
    /// Shared by the ground jump and the double jump; Jump measures m_flPeakJumpDuration from this
    /// time.
    /// </summary>
    private float m_flJumpStartTime = 0.0f;

    ////////////////////////////////////////////////////////////
    [Header("Double Jumping"), Tooltip("How long I must be charging for my double jump to be pulled off")]
    public float m_flDoubleJumpChargeDuration = 0.45f;
    [Tooltip("Force applied on the double jump.")]
    public float m_flDoubleJumpForce = 500.0f;
    [Tooltip("Particle prefab to use when a double jump is pulled off.")]
    public GameObject m_DoubleJumpEffect;
    [Tooltip("Angular velocity applied on the double jump being pulled off")]
    public float m_flDoubleJumpAngularVelocity = 400.0f;
    
    private float m_flDoubleJumpChargeStartTime = 0.0f;
    private bool m_bHasDoubleJumped = false;
    /// <summary>
    /// Set when a double-jump charge begins and cleared only on landing, so releasing a charge
    /// early uses up the double jump for that airtime.
    /// </summary>
    private bool m_bHasRequestedDoubleJump = false;
    
    private float m_flCreateNextDoubleJumpPhantomDelay = 0.05f;
    /// <summary>
    /// Counts down in DoubleJumpVFX; each time it reaches zero a trailing phantom is spawned and
    /// the timer restarts at the delay.
    /// </summary>
    private float m_flCreateNextDoubleJumpPhantomTimer;

    /////////////////////////////////////////////////
    [Header("Falling"), Tooltip("How long to take to lerp to the max gravity scale while falling")]
    public float m_flFallGravityScaleDuration = 1.4f;
    [Tooltip("How strong to make the gravity while falling from a jump.")]
    public float m_flFallGravityScaleMax = 5.0f;
    [Tooltip("Terminal velocity for falling")]
    public float m_flTerminalVelocity = -28.0f;
    
    /// <summary>
    /// Backdated by SetFalling's bias so Fall's gravity ramp can start part-way through.
    /// </summary>
    private float m_flFallStartTime = 0.0f;
    
    /// <summary>
    /// Overwritten in Start with the Rigidbody2D's own gravity scale; OnGrounded restores that
    /// value.
    /// </summary>
    private float m_flStartingGravityScale = 1.0f;
    /// <summary>
    /// Offset from the ground hit point to the player's center, used when OnGrounded snaps the
    /// player onto the ground.
    /// </summary>
    private float m_flHalfPlayerSize = 0.51f;
    
    /////////////////////////////////////////////////
    [Header("Shooting"), Tooltip("Beam VFX for attack")]
    public GameObject m_Beam;
    [Tooltip("Prefab/VFX to use at impact point.")]
    public GameObject m_ShootImpactEffect;
    [Tooltip("Minimum time between shooting")]
    public float m_flShootDelay = 0.55f;
    
    private float m_flNextShootTime = 0.0f;
    
    /////////////////////////////////////////////////////
    [Header("Teleporting"), Tooltip("Prefab to use for spawning in a Portal")]
    public GameObject m_PortalPrefab;
    [Tooltip("Prefab/Effect to use when teleporting the player.")]
    public GameObject m_TeleportEffectPrefab;
    [Tooltip("Prefab/Effect to use at the Portal when you teleport to it/exit it.")]
    public GameObject m_TeleportExitEffectPrefab;
    [Tooltip("Time to create a new Portal")]
    public float m_flPortalCreationDuration = 0.75f;

    /// <summary>
    /// Remaining hold time before a portal spawns; TeleportToPortal also uses it to tell a short
    /// tap from a long hold.
    /// </summary>
    private float m_flTimeToNextPortalCreation;
    
    private PortalUsageState m_PortalUsageState = PortalUsageState.PORTAL_IDLE;

    /// <summary>
    /// Only one portal exists at a time, because placing a new one destroys this one.
    /// </summary>
    private GameObject m_ActivePortal;

    //////////////////////////////////////////////////////////
    [Header("VFX"), Tooltip("Prefab to use for creating phantoms left behind by special player movement")]
    public GameObject m_PhantomPrefab;

    /// <summary>
    /// Phantoms spawned by this player; an entry reads as null once its phantom destroys itself,
    /// and PrunePhantomList removes such entries.
    /// </summary>
    private List<GameObject> m_ActivePhantoms = new List<GameObject>();
    
    private Color m_IdleColor;
    /// <summary>
    /// Until this time a temporary tint, such as red after shooting, is kept; after it, Update
    /// chooses the tint from the jump state every frame.
    /// </summary>
    private float m_flReturnToIdleColorTime;

    private PlayerJumpState m_JumpState = PlayerJumpState.GROUNDED;
    
    // Start is called before the first frame update
    void Start()
    {
        m_SpriteRenderer = gameObject.GetComponent<SpriteRenderer>();
        
        // Captured once so the sprite can return to its scene colour.
        m_IdleColor = m_SpriteRenderer.color;

        m_RigidBody2D = gameObject.GetComponent<Rigidbody2D>();

        m_flStartingGravityScale = m_RigidBody2D.gravityScale;

        m_GamepadVibrator = gameObject.GetComponent<GamepadVibrator>();

        // Keeps the mouse inside the game window.
        Cursor.lockState = CursorLockMode.Confined;
    }

    // Update is called once per frame
    void Update()
    {
        //MOunt the gamepad
        m_PlayerGamepad = Gamepad.current;
        // The mouse cursor is shown only when no gamepad is connected.
        if (m_PlayerGamepad != null)
        {
            Cursor.visible = false;
        }
        else
        {
            Cursor.visible = true;
        }

        //MANAGE MOVEMENT
        float flLeftRightMovement = ManageMovement();

        //MANAGE JUMPING + FALLING
        ManageJumpState(flLeftRightMovement);

        //MANAGE SHOOTING
        if (m_bHasUnlockedShooting)
        {
            ManageShooting();
        }

        //MANAGE PORTAL
        if (m_bHasUnlockedPortals)
        {
            // Both run every frame: CreatePortal handles the press and hold, and TeleportToPortal
            // acts on the release.
            CreatePortal();

            TeleportToPortal();
        }
        
        //MANAGE INTERACT
        ManageInteract();
        
        //MANAGE COLOR TINT
        if (Time.time >= m_flReturnToIdleColorTime)
        {
            // Priority: after a completed double jump a strong green tint, while charging a paler
            // green, otherwise the idle colour.
            if (m_bHasDoubleJumped)
            {
                m_SpriteRenderer.color = new Color(127f/255f, 1f, 0);
            }
            else if (m_JumpState == PlayerJumpState.DOUBLE_JUMPING_CHARGING)
            {
                m_SpriteRenderer.color = new Color(152f/255f, 251f/255f, 152f/255f);
            }
            else
            {
                m_SpriteRenderer.color = m_IdleColor;
            }
        }

        //Handle any vibrations from our logic
        m_GamepadVibrator.UpdateVibrations(m_PlayerGamepad);

        //Handle some culling every frame early just in case other things depend on us not being null
        PrunePhantomList();
    }

    /// <summary>
    /// Keyboard A and D give -1, 0 or +1, and a left stick past the dead zone overrides that with
    /// its analog x. Only horizontal velocity is replaced, so gravity and jump forces still drive
    /// y. The returned value also picks the double-jump spin direction.
    /// </summary>
    float ManageMovement()
    {
        //Left/right movement with A & D
        float flLeftRight = 0.0f;
        if (Input.GetKey(KeyCode.A))
        {
            flLeftRight -= 1.0f;
        }

        if (Input.GetKey(KeyCode.D))
        {
            flLeftRight += 1.0f;
        }
            
        //Gamepad movement with left stick
        if ((m_PlayerGamepad != null) && (Mathf.Abs(m_PlayerGamepad.leftStick.ReadValue().x) >= m_flDeadZone))
        {
            // Example: a stick x of 0.6 gives 0.6 * 8.5 = 5.1 units per second at the default
            // speed, while an x of 0.2 is under the dead zone and the keyboard value stays.
            flLeftRight = m_PlayerGamepad.leftStick.ReadValue().x;
        }
            
        m_RigidBody2D.velocity = new Vector2(flLeftRight * m_flPlayerMoveSpeed, m_RigidBody2D.velocity.y);

        return flLeftRight;
    }

    /// <summary>
    /// Order matters here. A new ground jump is checked first, then a mid-air press can start a
    /// double-jump charge. Each state handler then runs for whatever state results, so a state
    /// change takes effect in the same frame.
    /// </summary>
    void ManageJumpState(float movementDir)
    {
        // Counted down every frame and refreshed only when jump input triggers in ShouldStartJump,
        // so a request expires m_flRememberJumpRequestDuration seconds after it was made.
        m_flJumpRequestTimer -= Time.deltaTime;
            
        if (Time.time >= m_flNextJumpTime)
        {
            if (ShouldStartJump())
            {
                m_JumpState = PlayerJumpState.JUMPING;
            }
        }

        if ((m_JumpState == PlayerJumpState.JUMPING) ||
            (m_JumpState == PlayerJumpState.FALLING))
        {
            if (ShouldStartDoubleJumping())
            {
                m_JumpState = PlayerJumpState.DOUBLE_JUMPING_CHARGING;
            }
        }

        if (m_JumpState == PlayerJumpState.DOUBLE_JUMPING_CHARGING)
        {
            DoubleJump(movementDir);
        }

        if (m_JumpState == PlayerJumpState.DOUBLE_JUMPING)
        {
            Jump();
        }
        
        if (m_JumpState == PlayerJumpState.JUMPING)
        {
            Jump();
        }

        //Are we airbourne without jumping? Lets move into a falling state
        if ((CheckGroundCollision().collider == null) && (m_JumpState == PlayerJumpState.GROUNDED))
        {
            // Walking off a ledge: the 0.75 bias backdates the fall start so gravity begins at
            // three quarters of its ramp. With a duration of 1.4, a starting scale of 1 and a max
            // of 5, that gives 1 + 4 * 0.75 = 4.
            SetFalling(m_flFallGravityScaleDuration * 0.75f);
        }
            
        if (m_JumpState == PlayerJumpState.FALLING)
        {
            Fall();
        }

        //Handle post-double-jumping VFX
        if (m_bHasDoubleJumped)
        {
            // Keeps leaving trailing phantoms for the rest of the airtime after a double jump,
            // until OnGrounded clears the flag.
            DoubleJumpVFX();
        }
    }

    RaycastHit2D CheckGroundCollision()
    {
        // Casts from the player's center straight down; any collider within
        // m_flRaycastDownwardsDistance counts as ground.
        return Physics2D.Raycast(transform.position, new Vector2(0.0f, -1.0f), m_flRaycastDownwardsDistance);
    }

    bool ShouldStartJump()
    {
        // Triggers on a fresh press, or on a live buffered request while ground is hit. Any
        // trigger refreshes the buffer, so a press in mid-air is remembered and fires on landing
        // within the remember window. The jump force itself is applied only when ground is hit.
        if ((Input.GetKeyDown(KeyCode.Space)) || 
            (((m_PlayerGamepad != null) && m_PlayerGamepad.aButton.wasPressedThisFrame) || 
             ((m_flJumpRequestTimer >= 0.0f) && (CheckGroundCollision().collider))))
        {
            m_flJumpRequestTimer = m_flRememberJumpRequestDuration;
            if (m_flJumpRequestTimer >= 0.0f)
            {
                if (CheckGroundCollision().collider)
                {
                    // Snaps onto the ground and resets the jump state and double-jump flags before
                    // the new jump starts.
                    OnGrounded();
                }
            }

            if (CheckGroundCollision().collider)
            {
                // Blocks another jump start for m_flJumpDelay seconds while the body leaves the
                // ground.
                m_flNextJumpTime = Time.time + m_flJumpDelay;

                m_flJumpStartTime = Time.time;

                // A single large push; Jump then adds m_flJumpForce scaled by frame time for as
                // long as the button is held.
                m_RigidBody2D.AddForce(new Vector2(0.0f, m_flInitialJumpForce));
                return true;
            }
        }

        return false;
    }

    void Jump()
    {
        // Releasing jump ends the rise early, so short presses give shorter hops.
        if (!Input.GetKey(KeyCode.Space) && ((m_PlayerGamepad == null) || !m_PlayerGamepad.aButton.isPressed))
        {
            SetFalling();
                
            return;
        }

        // Example: with a 0.35 s peak duration, holding from t = 2.0 keeps adding force until t =
        // 2.35, then the player falls even if still holding.
        if (Time.time > m_flJumpStartTime + m_flPeakJumpDuration)
        {
            SetFalling();
                
            return;
        }

        m_RigidBody2D.AddForce(new Vector2(0, m_flJumpForce * Time.deltaTime));
    }

    void SetFalling(float flFallingBias = 0.0f)
    {
        // A positive bias moves the start into the past, so Fall's gravity ramp is already
        // part-way done.
        m_flFallStartTime = Time.time - flFallingBias;
            
        m_JumpState = PlayerJumpState.FALLING;
    }
        
    void Fall()
    {
        if (CheckGroundCollision().collider)
        {
            OnGrounded();

            return;
        }
            
        // Gravity scale rises linearly from the starting scale to m_flFallGravityScaleMax over
        // m_flFallGravityScaleDuration seconds, then holds there. Example: 0.7 s into a 1.4 s ramp
        // with a starting scale of 1 and a max of 5 gives an alpha of 0.5 and a scale of 3.
        float flFallAlpha = Mathf.Min((Time.time - m_flFallStartTime) / m_flFallGravityScaleDuration, 1.0f);
        float flCurrentFallStrength = m_flStartingGravityScale + ((m_flFallGravityScaleMax - m_flStartingGravityScale) * (flFallAlpha));
            
        m_RigidBody2D.gravityScale = flCurrentFallStrength;

        // Caps downward speed at the terminal velocity, which is negative because up is positive
        // y.
        if (m_RigidBody2D.velocity.y <= m_flTerminalVelocity)
        {
            m_RigidBody2D.velocity = new Vector2(m_RigidBody2D.velocity.x, m_flTerminalVelocity);
        }
    }

    /// <summary>
    /// Resets everything a jump changes: position snapped to rest on the ray hit point, jump state,
    /// gravity scale, both double-jump flags, the tint timer and rotation. Rotation is frozen again
    /// after the double-jump spin.
    /// </summary>
    void OnGrounded()
    {
        transform.position = new Vector3(transform.position.x, CheckGroundCollision().point.y + m_flHalfPlayerSize, transform.position.z);
            
        m_JumpState = PlayerJumpState.GROUNDED;
        m_RigidBody2D.gravityScale = m_flStartingGravityScale;
            
        m_bHasDoubleJumped = false;
        m_bHasRequestedDoubleJump = false;

        m_flReturnToIdleColorTime = Time.time;

        transform.eulerAngles = new Vector3(0, 0, 0);

        m_RigidBody2D.freezeRotation = true;
    }

    /// <summary>
    /// Refuses while the ray still sees ground, after a double jump, or once a charge was requested
    /// in this airtime; otherwise a fresh jump press records the charge start time.
    /// </summary>
    bool ShouldStartDoubleJumping()
    {
        if (!m_bHasUnlockedDoubleJump)
        {
            return false;
        }
            
        //Ignore if we're grounded
        if (CheckGroundCollision().collider)
        {
            return false;
        }
            
        if (m_bHasDoubleJumped)
        {
            return false;
        }

        if (m_bHasRequestedDoubleJump)
        {
            return false;
        }
            
        if (Input.GetKeyDown(KeyCode.Space) || ((m_PlayerGamepad != null) && m_PlayerGamepad.aButton.wasPressedThisFrame))
        {
            m_flDoubleJumpChargeStartTime = Time.time;
            m_bHasRequestedDoubleJump = true;

            return true;
        }

        return false;
    }

    void DoubleJump(float plannedMovementDir)
    {
        if (m_bHasDoubleJumped)
        {
            return;
        }

        // Releasing before the charge completes restores the sprite, removes the charge phantoms
        // and drops into a fall. m_bHasRequestedDoubleJump stays set, so there is no second
        // attempt until landing.
        if (!Input.GetKey(KeyCode.Space) && ((m_PlayerGamepad == null) || !m_PlayerGamepad.aButton.isPressed))
        {
            m_SpriteRenderer.enabled = true;
            ClearAllPhantoms();
                
            SetFalling();
                
            return;
        }
            
        // Holds the player still in mid-air while charging; the next Fall or OnGrounded sets
        // gravity again.
        m_RigidBody2D.velocity = new Vector2(0.0f, 0.0f);
        m_RigidBody2D.gravityScale = 0.0f;
            
        m_SpriteRenderer.enabled = false;
            
        Vector3 vecPhantomPosition = transform.position + new Vector3(Random.Range(-0.15f, 0.15f), Random.Range(-0.15f, 0.15f), 0.0f);
            
        // A one-frame phantom at a jittered position each frame stands in for the hidden sprite,
        // giving a shaking look.
        CreatePhantom(vecPhantomPosition, 1.0f, Time.deltaTime);

        //Pulse at the player during the charging period to indicate a successful double jump if they keep holding
        float flChargeNormalized = (Time.time - m_flDoubleJumpChargeStartTime) / m_flDoubleJumpChargeDuration;
        // Rumble grows with the charge: 0.05 at the start, 0.10 halfway (0.225 s of 0.45 s) and
        // 0.15 at completion. Each pulse lasts one frame, so it is added again on every charging
        // frame.
        float flPulseStrength = 0.05f + (0.1f * flChargeNormalized);
        m_GamepadVibrator.StartNewLeftVibration(flPulseStrength, Time.deltaTime, 0.0f, false);
        m_GamepadVibrator.StartNewRightVibration(flPulseStrength, Time.deltaTime, 0.0f, false);
        
        if (Time.time >= m_flDoubleJumpChargeStartTime + m_flDoubleJumpChargeDuration)
        {
            m_SpriteRenderer.enabled = true;
            ClearAllPhantoms();

            m_flCreateNextDoubleJumpPhantomTimer = m_flCreateNextDoubleJumpPhantomDelay;
            
            m_flJumpStartTime = Time.time;

            // The force is added to the zero velocity set while charging, so every double jump
            // starts from rest.
            m_RigidBody2D.AddForce(new Vector2(0.0f, m_flDoubleJumpForce));

            m_bHasDoubleJumped = true;
            
            // Jump now keeps adding rise force while the button stays held, timed from
            // m_flJumpStartTime.
            m_JumpState = PlayerJumpState.DOUBLE_JUMPING;

            //Double jump vibration
            m_GamepadVibrator.StartNewLeftVibration(0.8f, 0.45f, 0.0f, false);
            m_GamepadVibrator.StartNewRightVibration(0.8f, 0.45f, 0.0f, false);
            
            //Spin
            m_RigidBody2D.freezeRotation = false;
                
            GameObject doubleJumpVFX = Instantiate(m_DoubleJumpEffect);
            doubleJumpVFX.transform.position = transform.position;
            
            // spinDir keeps the real input so the effect angle can be reset below when there was
            // none; with no input, a random value picks the spin direction.
            float spinDir = plannedMovementDir;
            if (plannedMovementDir == 0)
            {
                plannedMovementDir += Random.RandomRange(-1.0f, 1.0f);
            }
            
            // Moving right spins with negative angular velocity, which is clockwise in Unity 2D,
            // and tilts the effect to -30 degrees; moving left mirrors both.
            if (plannedMovementDir > 0)
            {
                m_RigidBody2D.angularVelocity = -m_flDoubleJumpAngularVelocity;
                doubleJumpVFX.transform.eulerAngles = new Vector3(0,0,-30);
            }
            else if (plannedMovementDir < 0)
            {
                m_RigidBody2D.angularVelocity = m_flDoubleJumpAngularVelocity;
                doubleJumpVFX.transform.eulerAngles = new Vector3(0,0,30);
            }
            
            if (spinDir == 0)
            {
                doubleJumpVFX.transform.eulerAngles = new Vector3(0,0,0);
            }
        }
    }

    /// <summary>
    /// Spawns a faint phantom (alpha 0.4) every m_flCreateNextDoubleJumpPhantomDelay seconds, each
    /// living 0.15 s, which forms a trail.
    /// </summary>
    void DoubleJumpVFX()
    {
        m_flCreateNextDoubleJumpPhantomTimer -= Time.deltaTime;
            
        if (m_flCreateNextDoubleJumpPhantomTimer <= 0.0f)
        {
            m_flCreateNextDoubleJumpPhantomTimer = m_flCreateNextDoubleJumpPhantomDelay;
            
            CreatePhantom(transform.position, 0.4f, 0.15f);
        }
    }
    
    /// <summary>
    /// Fires at most once per m_flShootDelay. Holding the right mouse button aims at the cursor and
    /// takes priority; otherwise the right stick fires once either axis passes the dead zone.
    /// </summary>
    void ManageShooting()
    {
        //Check and see if we've shot recently
        if (Time.time < m_flNextShootTime)
        {
            return;
        }

        Vector2 vecPlannedShootDirection = new Vector2();
        if (m_PlayerGamepad != null)
        {
            // Absolute values only decide whether the stick is deflected; the aim direction itself
            // is read with signs in FindTargetPositionFromJoyStick.
            vecPlannedShootDirection = new Vector2(Mathf.Abs(m_PlayerGamepad.rightStick.ReadValue().x), Mathf.Abs(m_PlayerGamepad.rightStick.ReadValue().y));
            vecPlannedShootDirection = vecPlannedShootDirection.normalized;
            // Example: a stick at (0.1, 0.2) is under the dead zone on both axes, so there is no
            // shot, while (0.1, 0.3) fires.
            if (Mathf.Abs(m_PlayerGamepad.rightStick.ReadValue().x) < m_flDeadZone &&
                Mathf.Abs(m_PlayerGamepad.rightStick.ReadValue().y) < m_flDeadZone)
            {
                vecPlannedShootDirection = new Vector2(0,0);
            }
        }

        //Check and see if we're even trying to shoot via a new input
        if (!Input.GetMouseButton(1) && vecPlannedShootDirection.magnitude == 0)
        {
            return;
        }
        
        //Get the targeting info
        Vector3 vecPlannedTargetPosition;
        if (Input.GetMouseButton(1))
        {
            vecPlannedTargetPosition = FindTargetPositionFromMouse();
        }
        else
        {
            vecPlannedTargetPosition = FindTargetPositionFromJoyStick();
        }
        
        //Alright we've shot, gotta do processing for shooting now
        GameObject shootVFX = Instantiate(m_ShootImpactEffect);
        shootVFX.transform.position = vecPlannedTargetPosition;

        GameObject beamVFX = Instantiate(m_Beam);
        // The beam lives 0.1 s, is drawn from the player to the target point, and BeamLogic widens
        // it while it lives.
        beamVFX.GetComponent<BeamLogic>().SetDeathTime(Time.time + 0.1f);
        beamVFX.GetComponent<LineRenderer>().SetPosition(0, transform.position);
        beamVFX.GetComponent<LineRenderer>().SetPosition(1, vecPlannedTargetPosition);
        
        m_SpriteRenderer.color = Color.red;

        // Holds red for 0.125 s before Update resumes the state tint.
        m_flReturnToIdleColorTime = Time.time + 0.125f;
        
        // The phantom is parented to the player so it follows, pulsing in scale from 1 to 1.8 over
        // 0.15 s.
        CreatePhantom(transform.position, 0.4f, 0.15f, true, 1.0f, 1.8f, 0.15f);
        
        //Handle shooting vibration
        m_GamepadVibrator.StartNewLeftVibration(0.42f, 0.125f, 0.0f, false);
        m_GamepadVibrator.StartNewRightVibration(0.42f, 0.125f, 0.0f, false);
        
        //Record the next time we can shoot
        m_flNextShootTime = Time.time + m_flShootDelay;
    }

    /// <summary>
    /// Aims from the player toward the mouse's world position. A ray hit returns the hit point and
    /// leaves a burn decal on the struck object; otherwise a point 100 units along the aim
    /// direction is used.
    /// </summary>
    Vector2 FindTargetPositionFromMouse()
    {
        Vector3 mousePosition = Input.mousePosition;
        Vector2 mouseDir = (Vector2)Camera.main.ScreenToWorldPoint(mousePosition) - (Vector2)transform.position;
        mouseDir = mouseDir.normalized;

        RaycastHit2D mouseRay = Physics2D.Raycast(transform.position, mouseDir);
        if (mouseRay.collider == null)
        {
            //100 units away as a massive number
            return (Vector2)transform.position + mouseDir * 100.0f;
        }

        CreateBurnDecal(mouseRay.point, mouseRay.collider.gameObject);
        
        return mouseRay.point;
    }

    Vector2 FindTargetPositionFromJoyStick()
    {
        // Uses the signed stick values so every direction aims correctly. This is reached only
        // when the stick passed ManageShooting's dead-zone check, so m_PlayerGamepad is non-null
        // here.
        Vector2 joyStickDir = new Vector2(m_PlayerGamepad.rightStick.ReadValue().x, m_PlayerGamepad.rightStick.ReadValue().y);
        joyStickDir = joyStickDir.normalized;

        RaycastHit2D joyStickRay = Physics2D.Raycast(transform.position, joyStickDir);
        if (joyStickRay.collider == null)
        {
            //100 units away as a massive number
            return (Vector2)transform.position + joyStickDir * 100.0f;
        }

        CreateBurnDecal(joyStickRay.point, joyStickRay.collider.gameObject);
        
        return joyStickRay.point;
    }

    void CreateBurnDecal(Vector3 vecSpawnPoint, GameObject hit)
    {
        DecalManager.m_DecalManager.CreateNewDecal(vecSpawnPoint, Random.Range(0.38f, 0.48f), true, DecalTypes.DECAL_BURN, hit, 3.0f, 8.0f,true);
    }

    /// <summary>
    /// Pressing starts the hold timer and each later held frame counts it down; at zero the old
    /// portal is replaced by a new one at the player's position. Releasing early leaves the state
    /// as creating, and the next press restarts the timer.
    /// </summary>
    void CreatePortal()
    {
        if (Input.GetKeyDown(KeyCode.F) || ((m_PlayerGamepad != null) && m_PlayerGamepad.yButton.wasPressedThisFrame))
        {
            m_flTimeToNextPortalCreation = m_flPortalCreationDuration;
            m_PortalUsageState = PortalUsageState.PORTAL_CREATING;
        }
        else if (Input.GetKey(KeyCode.F) || ((m_PlayerGamepad != null) && (m_PlayerGamepad.yButton.isPressed)))
        {
            if (m_PortalUsageState == PortalUsageState.PORTAL_CREATING)
            {
                m_flTimeToNextPortalCreation -= Time.deltaTime;

                if (m_flTimeToNextPortalCreation <= 0.0f)
                {
                    if (m_ActivePortal != null)
                    {
                        Destroy(m_ActivePortal);
                    }
                    
                    m_ActivePortal = Instantiate(m_PortalPrefab);
                    m_ActivePortal.transform.position = transform.position;

                    m_PortalUsageState = PortalUsageState.PORTAL_IDLE;
                }
            }
        }
    }

    /// <summary>
    /// A release after a short tap teleports to the existing portal. Held time is
    /// m_flPortalCreationDuration minus the remaining timer: a 0.1 s tap gives 0.1 and teleports,
    /// while a hold past 0.22 s, including one that placed a portal, does not.
    /// </summary>
    void TeleportToPortal()
    {
        if (Input.GetKeyUp(KeyCode.F) || ((m_PlayerGamepad != null) && (m_PlayerGamepad.yButton.wasReleasedThisFrame)))
        {
            if (m_flPortalCreationDuration - m_flTimeToNextPortalCreation > 0.22f)
            {
                return;
            }
            
            if (m_ActivePortal != null)
            {
                // Spawns one effect where the player leaves and one at the portal, then moves the
                // player there.
                GameObject teleportEffect = Instantiate(m_TeleportEffectPrefab);
                teleportEffect.transform.position = transform.position;
                
                GameObject teleportExitEffect = Instantiate(m_TeleportExitEffectPrefab);
                teleportExitEffect.transform.position = m_ActivePortal.transform.position;
                
                transform.position = m_ActivePortal.transform.position;
            }
        }
    }

    void ManageInteract()
    {
        if (Input.GetKeyDown(KeyCode.E) || ((m_PlayerGamepad != null) && m_PlayerGamepad.xButton.wasPressedThisFrame))
        {
            
        }
    }
    
    //Passing in 0 as scale duration ignores scaling gradually
    void CreatePhantom(Vector3 vecPosition, float flStartingAlpha, float flPhantomLifetime, bool bParentToPlayer = false, float flPulseScaleStart = 1.0f, float flPulseScaleEnd = 1.0f, float flPulseTime = 0.0f)
    {
        // Builds a copy of the player's current look with the same sprite, rotation and colour,
        // using the given alpha. PhantomPlayer destroys it after its lifetime, and the list entry
        // lets ClearAllPhantoms remove it sooner.
        GameObject phantomPlayer = Instantiate(m_PhantomPrefab);
        phantomPlayer.transform.position = vecPosition;
        phantomPlayer.transform.localScale = transform.localScale;
        phantomPlayer.transform.eulerAngles = transform.eulerAngles;

        if (bParentToPlayer)
        {
            phantomPlayer.transform.parent = transform;
        }

        SpriteRenderer phantomSpriteRenderer = phantomPlayer.GetComponent<SpriteRenderer>();
        phantomSpriteRenderer.sprite = m_SpriteRenderer.sprite;
        phantomSpriteRenderer.color = m_SpriteRenderer.color;
        phantomSpriteRenderer.color = new Color(phantomSpriteRenderer.color.r, phantomSpriteRenderer.color.g, phantomSpriteRenderer.color.b, flStartingAlpha);
            
        PhantomPlayer phantomBehavior = phantomPlayer.GetComponent<PhantomPlayer>();
        phantomBehavior.SetLifeTime(flPhantomLifetime);
        phantomBehavior.SetScaleInfo(flPulseScaleStart, flPulseScaleEnd, flPulseTime);

        m_ActivePhantoms.Add(phantomPlayer);
    }

    void PrunePhantomList()
    {
        // Unity reports destroyed objects as null; the index steps back after each removal so the
        // shifted next entry is not skipped.
        for (int iLoop = 0; iLoop < m_ActivePhantoms.Count; iLoop++)
        {
            if (m_ActivePhantoms[iLoop] == null)
            {
                m_ActivePhantoms.RemoveAt(iLoop);
                iLoop--;
                continue;
            }
        }
    }

    void ClearAllPhantoms()
    {
        PrunePhantomList();
        
        // After the prune every entry is alive, so each one is destroyed and removed.
        for (int iLoop = 0; iLoop < m_ActivePhantoms.Count; iLoop++)
        {
            if (m_ActivePhantoms[iLoop] != null)
            {
                Destroy(m_ActivePhantoms[iLoop]);
                m_ActivePhantoms.RemoveAt(iLoop);
                iLoop--;
            }
        }
    }
}
