/*
 * Moves a runner-style character and tracks how far it has travelled along a chain of scene
 * splines. Each frame, Update eases the acceleration factor, lets the current movement behaviour
 * produce a velocity, pushes the character off steep surfaces, clamps the velocity with the
 * tether, moves, and locks z. For the player, it then measures progress along the current spline
 * to update the total distance. Movement behaviours are registered once in
 * entityEvent_OnInitialize, and their finish events route control back to MovementAdvance,
 * MovementFollowPath or MovementDying. Lane changes, jumps and slides switch to MovementLob or
 * toggle sliding, while the ground and ceiling raycast overrides feed the grounded, falling and
 * ceiling events that drive some of those switches.
 */
using Rules;
using TalviNia;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Utilities;

public class MovementController : CommonMovementController
{
    /// <summary>
    /// When true, Update keeps a trail of up to 1000 past positions and draws it in magenta.
    /// </summary>
    public bool m_debug = false;
    public Spline m_splinePath;
    /// <summary>
    /// Length of the current spline, cached in SetSplinePath; the fraction along the path is
    /// multiplied by it to get distance within the current segment.
    /// </summary>
    private float splinePathLength;
    /// <summary>
    /// Contact point of the last character hit while grounded; reset to null at the start of every
    /// ground check.
    /// </summary>
    public Vector3? GroundHit;
    public bool m_endOfLevel = false;
    /// <summary>
    /// Search hint for GetClosestPointOnPath, fed back each frame and reset to 0 whenever the
    /// spline changes.
    /// </summary>
    private int m_splinePathIndex = 0;
    /// <summary>
    /// Sampled points of the current spline, produced by SetSplinePath and copied into
    /// MovementFollowPath by AttachToPath.
    /// </summary>
    private List<Vector3> m_pathPoints;
    /// <summary>
    /// Sum of the lengths of splines already left behind; SetSplinePath adds the old spline's
    /// length before switching.
    /// </summary>
    private float m_totalPreviousScenesDist = 0;
    private List<Vector3> m_positionStamps = new List<Vector3>();
    /// <summary>
    /// Reference heading: forward movement faces it and backward movement faces its negation.
    /// Captured on reuse and possibly recaptured in DelaySetDirection.
    /// </summary>
    private Vector3 forwardHeading;
    /// <summary>
    /// Set once time scale drops to zero, so the first airborne check after resuming neither fires
    /// falling nor clears m_isGrounded.
    /// </summary>
    private bool m_Paused;

    public Spline SplinePath { get { return m_splinePath; } }

    public bool movingForward = true;

    /// <summary>
    /// In degrees. A hit normal whose dot with up falls below cos of this pushes the character; at
    /// 60 the threshold is 0.5, so surfaces steeper than 60 degrees push.
    /// </summary>
    public float m_minVerticalAngle = 60;
    /// <summary>
    /// Scale of the per-second push along a steep hit normal applied in Update.
    /// </summary>
    public float m_collisionResponseFactor = 50;

    private Animator m_animator = null;
    /// <summary>
    /// Found among children on first access and cached; while none is found the search repeats on
    /// every access.
    /// </summary>
    public Animator TheAnimator
    {
        get
        {
            if (m_animator == null)
            {
                m_animator = gameObject.GetComponentInChildren<Animator>();
            }

            return m_animator;
        }
    }

    private AnimationController m_ac = null;
    /// <summary>
    /// Taken from this object on first access and cached the same way as TheAnimator.
    /// </summary>
    public AnimationController AnimationControllerRef
    {
        get
        {
            if (m_ac == null)
            {
                m_ac = gameObject.GetComponent<AnimationController>();
            }

            return m_ac;
        }
    }

    private CharacterController m_characterController = null;
    /// <summary>
    /// Looked up once and reused; GroundRaycastUpdate reads isGrounded from it.
    /// </summary>
    public CharacterController TheCharacterController
    {
        get
        {
            if (m_characterController == null)
            {
                m_characterController = GetComponent<CharacterController>();
            }

            return m_characterController;
        }
    }

    /// <summary>
    /// Assigned in entityEvent_OnInitialize; Update and the direction methods use it, so
    /// initialization has to run first.
    /// </summary>
    public Transform cachedTransform;
    /// <summary>
    /// Last x velocity pushed to the animator. Starting at -1 makes a first x velocity of 0 differ
    /// by 1, which triggers the first Speed update.
    /// </summary>
    private float m_prevVelocityX = -1;

    [Serializable]
    public class Tether
    {
        public bool active = false;
        /// <summary>
        /// Used until SetDistance replaces it with the start-to-end length.
        /// </summary>
        private float maxDistance = 30.0f;
        public Vector3 startPosition = Vector3.zero;
        public Vector3 endPosition = Vector3.zero;
        CommonMovementController mc;

        public Tether(CommonMovementController movementController)
        {
            mc = movementController;
        }

        /// <summary>
        /// For example, start (0,0,0) and end (3,4,0) give a maximum distance of 5.
        /// </summary>
        public void SetDistance()
        {
            var distanceVec = endPosition - startPosition;
            maxDistance = distanceVec.magnitude;
        }

        public void Update(ref Vector3 velocity, Vector3 position)
        {
            if (active)
            {
                var offset = position - startPosition;
                var distance = offset.magnitude;

                //Move the player back towards the start of the tether
                if (Mathf.Abs(mc.m_accelerationFactor) <= Mathf.Epsilon && distance > 0 && Vector3.Dot(offset, mc.transform.forward) > 0)
                {
                    // This runs only when the acceleration factor is effectively zero, the
                    // character is away from the start, and the start lies behind it along its
                    // forward; x is then set to the negated constant forward speed.
                    velocity.x = -mc.m_constantForwardSpeed;
                }

                // Room left before the limit; the distance is measured in 3D, but only x velocity
                // is adjusted. With max 30 and distance 28, 2 remains.
                var distanceToMax = maxDistance - distance;
                // if we have reach effectively the max distance, stop the player from moving towards it
                if (distanceToMax <= 0)
                {
                    // At or past the limit, only positive x velocity is zeroed; negative x passes
                    // unchanged.
                    if (velocity.x > 0)
                    {
                        velocity.x = 0;
                    }
                }
                // if the next movement would put us past the max distance, then step directly to the max distance.
                else if (Mathf.Abs(velocity.x) > distanceToMax)
                {
                    // The magnitude is clamped to the remaining room and the sign is kept: x of 5
                    // with 2 left becomes 2, and x of -5 becomes -2.
                    if (velocity.x < 0)
                    {
                        velocity.x = -distanceToMax;
                    }
                    else
                    {
                        velocity.x = distanceToMax;
                    }
                }
            }
        }
    }

    [Serializable]
    public class MovementAccelerator
    {
        /// <summary>
        /// Treated as durations: Update adds deltaTime divided by them, so 0.1 moves the factor by
        /// 1 in about 0.1 seconds.
        /// </summary>
        float accelerationRate = 0.1f;
        float decelerationRate = 0.1f;

        /// <summary>
        /// When true the factor starts at 0 and accelerates while input is enabled; when false it
        /// starts at 1 and accelerates while input is disabled.
        /// </summary>
        public bool pressAccelerate = false;

        MovementController mc;
        /// <summary>
        /// Set and cleared by UpdateSlide. While true, Accerate targets full speed times
        /// slidingSpeedFactor whatever the input.
        /// </summary>
        public bool sliding = false;
        public float slidingSpeedFactor = 1.0f;
        public float slidingBeginAngle = 90.0f;
        public float slidingEndAngle = 0.0f;

        /// <summary>
        /// Target the factor moves toward each Update.
        /// </summary>
        private float finalAccelerationFactor = 1.0f;

        /// <summary>
        /// Reads the first GameTuningData entry, so at least one must be registered. It also
        /// overwrites the controller's factor with the starting value.
        /// </summary>
        public MovementAccelerator(MovementController movementController)
        {
            mc = movementController;

            List <GameTuningData> gameTuningDatas = RulesManager.Instance().GetAllOfType<GameTuningData>();
            accelerationRate = gameTuningDatas[0].movementData.accelerationRate;
            decelerationRate = gameTuningDatas[0].movementData.decelerationRate;
            pressAccelerate = gameTuningDatas[0].movementData.pressAccelerate;
            slidingSpeedFactor = gameTuningDatas[0].movementData.slidingSpeedFactor;
            slidingBeginAngle = gameTuningDatas[0].movementData.slidingBeginAngle;
            // For example, a begin angle of 30 with a margin proportion of 0.2 gives an end angle
            // of 24.
            slidingEndAngle = slidingBeginAngle * (1 - gameTuningDatas[0].movementData.slidingAngleMarginProportion);

            float startingAccelFactor = 1.0f;
            if (pressAccelerate)
            {
                startingAccelFactor = 0.0f;
            }

            mc.m_accelerationFactor = startingAccelFactor;
            finalAccelerationFactor = startingAccelFactor;
        }

        /// <summary>
        /// The target becomes 1, or slidingSpeedFactor while sliding, when the input matches
        /// pressAccelerate (or when sliding) and camera framing allows movement. Otherwise it
        /// becomes 0, except during a lob, where the target is left as it was.
        /// </summary>
        public void Accerate(bool enable)
        {
            bool shouldAccelerate = false;
            if (pressAccelerate == enable || sliding)
            {
                if (mc.CanMoveRelativeToCameraFraming())
                {
                    shouldAccelerate = true;
                }
            }

            if (shouldAccelerate)
            {
                finalAccelerationFactor = 1.0f;
                if (sliding)
                {
                    finalAccelerationFactor *= slidingSpeedFactor;
                }
            }
            else if (!mc.IsCurrentMovementBehaviour<MovementLob>())
            {
                finalAccelerationFactor = 0.0f;
            }
        }

        /// <summary>
        /// Moves the factor by one frame's step toward finalAccelerationFactor, using the
        /// deceleration rate when the target is below the current value.
        /// </summary>
        public void Update()
        {
            float rate = accelerationRate;
            if (finalAccelerationFactor < mc.m_accelerationFactor)
            {
                rate = -decelerationRate;
            }
            // A zero rate would divide by zero below, so with a zero tuning rate the factor does
            // not move in that direction.
            if (Mathf.Abs(rate) > 0)
            {
                // Step per frame. For example, deltaTime 0.016 with accelerationRate 0.1 adds
                // 0.16, so from 0 the target 1 is reached in about seven frames.
                rate = (Time.deltaTime / rate);
                mc.m_accelerationFactor += rate;
                // The factor stops exactly at the target, from above when decelerating and from
                // below when accelerating.
                mc.m_accelerationFactor = rate < 0 ? Mathf.Max(mc.m_accelerationFactor, finalAccelerationFactor) : Mathf.Clamp(mc.m_accelerationFactor, 0.0f, finalAccelerationFactor);
            }
        }
    }

    /// <summary>
    /// Created only for the player in entityEvent_OnInitialize; null for other entities.
    /// </summary>
    public Tether m_tether;
    /// <summary>
    /// Player-only like m_tether, and rebuilt on reuse; the null checks in Update, Accelerate and
    /// IsSliding let other entities skip it.
    /// </summary>
    public MovementAccelerator m_movementAccelerator;
    public bool jumpPressed = false;
    public bool IsSliding
    {
        get
        {
            if (m_movementAccelerator != null && m_movementAccelerator.sliding)
            {
                return true;
            }

            return false;
        }
    }

    public ComponentAccessor accessor;

    /// <summary>
    /// Identifies the player by the cached object name "host".
    /// </summary>
    public bool IsPlayer()
    {
        return UnityObjectNameCache.GetName(gameObject).Equals("host");
    }

    public bool IsInventoryPlayer()
    {
        return UnityObjectNameCache.GetName(gameObject).Equals("InventoryPlayer");
    }

    /// <summary>
    /// Registers with ComponentAccessor after base setup so other components can reach this
    /// controller through the accessor.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        accessor = ComponentAccessor.OnAwake(this);
        accessor.movementController = this;
    }

    /// <summary>
    /// Clears the accessor's reference before unregistering, so nothing reached through the
    /// accessor still points at this destroyed controller.
    /// </summary>
    private void OnDestroy()
    {
        accessor.movementController = null;
        ComponentAccessor.OnDestroy(this);
    }

    /// <summary>
    /// Subscribes to entity events, caches the transform and registers one instance per behaviour
    /// type. Lob, follow-path, target and spline get dedicated finish handlers, and flying, force,
    /// fly-force, follow-player, dying and parabola fall back to FinishBehavior_SwitchToDefault;
    /// advance, gravity and setup get no finish handler.
    /// </summary>
    override protected void entityEvent_OnInitialize(Hashtable data)
    {
        base.entityEvent_OnInitialize(data);
        m_entityController.OnDeath += entityEvent_OnDeath;
        m_entityController.OnFalling += entityEvent_OnFalling;
        m_entityController.OnHitCeiling += entityEvent_OnHitCeiling;
        m_entityController.OnPlayerSpawned += entityEvent_OnPlayerSpawned;

        cachedTransform = transform;

        m_movementBehavioursByType.Add(typeof(MovementAdvance), new MovementAdvance());
        m_movementBehavioursByType.Add(typeof(MovementLob), new MovementLob());
        m_movementBehavioursByType.Add(typeof(MovementGravity), new MovementGravity());
        m_movementBehavioursByType.Add(typeof(MovementTarget), new MovementTarget());
        m_movementBehavioursByType.Add(typeof(MovementFollowPath), new MovementFollowPath());
        m_movementBehavioursByType.Add(typeof(MovementFlying), new MovementFlying());
        m_movementBehavioursByType.Add(typeof(MovementForce), new MovementForce());
        m_movementBehavioursByType.Add(typeof(MovementFlyForce), new MovementFlyForce());
        m_movementBehavioursByType.Add(typeof(MovementFollowPlayer), new MovementFollowPlayer());
        m_movementBehavioursByType.Add(typeof(MovementDying), new MovementDying());
        m_movementBehavioursByType.Add(typeof(MovementSpline), new MovementSpline());
        m_movementBehavioursByType.Add(typeof(MovementParabola), new MovementParabola());
        m_movementBehavioursByType.Add(typeof(MovementSetup), new MovementSetup());

        GetMovementBehaviour<MovementLob>().OnBehaviourFinish += lobBehaviourEvent_OnBehaviourFinish;
        GetMovementBehaviour<MovementFollowPath>().OnBehaviourFinish += followPathBehaviourEvent_OnBehaviourFinish;
        GetMovementBehaviour<MovementTarget>().OnBehaviourFinish += targetBehaviourEvent_OnBehaviourFinish;
        GetMovementBehaviour<MovementFlying>().OnBehaviourFinish += FinishBehavior_SwitchToDefault;
        GetMovementBehaviour<MovementForce>().OnBehaviourFinish += FinishBehavior_SwitchToDefault;
        GetMovementBehaviour<MovementFlyForce>().OnBehaviourFinish += FinishBehavior_SwitchToDefault;
        GetMovementBehaviour<MovementFollowPlayer>().OnBehaviourFinish += FinishBehavior_SwitchToDefault;
        GetMovementBehaviour<MovementDying>().OnBehaviourFinish += FinishBehavior_SwitchToDefault;
        GetMovementBehaviour<MovementSpline>().OnBehaviourFinish += splineBehaviourEvent_OnBehaviourFinish;
        GetMovementBehaviour<MovementParabola>().OnBehaviourFinish += FinishBehavior_SwitchToDefault;

        // Only the player gets acceleration easing and a tether.
        if (IsPlayer())
        {
            m_movementAccelerator = new MovementAccelerator(this);
            m_tether = new Tether(this);
        }
    }

    override protected void entityEvent_OnReuse(Hashtable data)
    {
        // generate a new movementAccelerator since it is dependent on tuning values that could change.
        if (IsPlayer())
        {
            m_movementAccelerator = new MovementAccelerator(this);
        }
        else if (!IsInventoryPlayer())
        {
            // Entities other than the player and the inventory player restart in MovementAdvance,
            // entering it right away before the base reuse runs.
            SetMovementBehaviour<MovementAdvance>();
            m_currentMovementBehaviour.OnEnterBehaviour(this);
        }

        base.entityEvent_OnReuse(data);

        // Distance counters restart so a reused entity begins from zero.
        m_totalDistanceTravelled = 0;
        m_totalPreviousScenesDist = 0;
        // The current facing becomes the reference heading, and movement is set back to forward.
        forwardHeading = cachedTransform.forward;
        movingForward = true;

        if (AnimationControllerRef != null && LevelManager.Exists)
        {
            AnimationControllerRef.ForceInput("Turn", movingForward);
        }
    }

    /// <summary>
    /// Copies m_pathPoints, so MovementFollowPath works on its own list and later path
    /// recalculation does not alter it, then makes path following current.
    /// </summary>
    private void AttachToPath()
    {
        MovementFollowPath movementFollowPath = GetMovementBehaviour<MovementFollowPath>();
        movementFollowPath.m_pathPosition = new List<Vector3>(m_pathPoints);
        SetMovementBehaviour<MovementFollowPath>();
    }

    /// <summary>
    /// Sets MovementSetup, attaches to the scene node, switches to MovementFollowPath, and finally
    /// snaps to the spline's first control point; path following is the behaviour left active.
    /// </summary>
    protected void entityEvent_OnPlayerSpawned(Hashtable data)
    {
        SetMovementBehaviour<MovementSetup>();
        m_sceneNode.AttachCharacter(gameObject);
        AttachToPath();
        cachedTransform.position = m_splinePath.m_controlPoints[0].transform.position;
    }

    /// <summary>
    /// Order matters: the acceleration factor is eased before the behaviour reads it, and the
    /// position is recorded before Move so z can be restored afterwards.
    /// </summary>
    public override void Update()
    {
        using (Benchmark.Start("MovementController:Update"))
        {
            if (m_movementAccelerator != null)
            {
                m_movementAccelerator.Update();
            }

            base.Update();

            // A zero vector serves as "not yet set", so a character sitting exactly at the origin
            // is treated as unset.
            if (m_lastPosition == Vector3.zero)
            {
                m_lastPosition = cachedTransform.position;
            }

            CheckDesiredPosition();

            // The trail is capped at 1000 entries by dropping the oldest. The loop sums the
            // absolute x offset of each stamp from the current position and divides by the cap of
            // 1000, not by the entry count.
            if (m_debug)
            {
                m_positionStamps.Add(m_lastPosition);
                if (m_positionStamps.Count > 1000)
                {
                    m_positionStamps.RemoveAt(0);
                }

                float averageZVelocity = 0;
                for (int i = 1; i < m_positionStamps.Count; i++)
                {
                    Debug.DrawLine(m_positionStamps[i], m_positionStamps[i - 1], Color.magenta);
                    averageZVelocity += Mathf.Abs((m_positionStamps[i] - cachedTransform.position).x);
                }
                averageZVelocity /= 1000;
            }

            // Holds the pre-move position for the rest of the frame.
            m_lastPosition = cachedTransform.position;

            // Behaviours fill velocity as a displacement. If there is no current behaviour, the
            // character does not move and the animator speed is not touched.
            Vector3 velocity = Vector3.zero;
            Vector3 newForward = cachedTransform.forward;

            if (m_currentMovementBehaviour != null)
            {
                m_currentMovementBehaviour.UpdateBehaviour();

                m_currentMovementBehaviour.CalculateVelocityAndHeading(ref velocity, ref newForward);

                // Steep-surface push: a wall normal (-1,0,0) has a dot with up of 0, below 0.5, so
                // at 60 fps with factor 50 it adds about 0.83 along the normal.
                if (m_characterColliderLastHit != null)
                {
                    Vector3 hitNormal = m_characterColliderLastHit.normal;
                    float angle = Vector3.Dot(hitNormal, Vector3.up);
                    if (angle < Mathf.Cos(Mathf.Deg2Rad * m_minVerticalAngle))
                    {
                        velocity += hitNormal * Time.deltaTime * m_collisionResponseFactor;
                    }
                }

                // The tether runs after the push so its clamp applies to the final x velocity.
                if (m_tether != null)
                {
                    m_tether.Update(ref velocity, cachedTransform.position);
                }

                Move(velocity);

                // Z is restored to the pre-move value, keeping the character in the x-y plane.
                Vector3 newPos = cachedTransform.position;
                newPos.z = m_lastPosition.z;
                cachedTransform.position = newPos;

                // Looking at the position plus the current forward keeps the facing but rebuilds
                // the rotation around world up, removing any roll.
                newForward = cachedTransform.forward;
                cachedTransform.LookAt(cachedTransform.position + newForward);

                // The animator is updated when x velocity changes by at least 1, or when it is
                // below 1 while the previous value was non-zero. Speed is |x| divided by 12, so x
                // of 6 sends 0.5.
                if (Mathf.Abs(velocity.x - m_prevVelocityX) >= 1.0f || (velocity.x < 1.0f && m_prevVelocityX != 0.0f))
                {
                    m_prevVelocityX = velocity.x;
                    if (TheAnimator != null)
                    {
                        TheAnimator.SetFloat("Speed", (Mathf.Abs(velocity.x) / 12.0f));
                    }
                }
            }

            // Only the player tracks spline progress. The index hint keeps the closest-point
            // search near the last match.
            if (m_sceneNode != null && m_splinePath != null)
            {
                if (IsPlayer())
                {
                    Vector3 pathPoint;
                    float percentage;
                    m_splinePathIndex = m_splinePath.GetClosestPointOnPath(cachedTransform.position, m_splinePathIndex, out pathPoint, out percentage);

                    if (m_lastPosition == Vector3.zero)
                    {
                        m_lastPosition = pathPoint;
                    }

                    // An exact fraction of 1 means the end of this spline. The character is handed
                    // to the next node, and this frame counts only the earlier scenes' distance.
                    // For example, 200 earlier, fraction 0.25 and length 80 give 220.
                    if (percentage == 1.0f)
                    {
                        ReachedEndOfPath();
                        percentage = 0.0f;
                    }
                    TotalDistanceTravelled = (m_totalPreviousScenesDist + (percentage * splinePathLength));
                }
            }

            // Zero when no ground was found below, and never negative.
            float heightAboveGround = 0;
            if (m_groundCast != null)
            {
                heightAboveGround = cachedTransform.position.y - m_groundCast.Value.y;
                if (heightAboveGround < 0)
                {
                    heightAboveGround = 0;
                }
            }

            if (TheAnimator != null)
            {
                TheAnimator.SetFloat("HeightAboveGround", heightAboveGround);
            }
        }
    }

    /// <summary>
    /// Hands the character to the next scene node. At the last node nothing happens.
    /// </summary>
    public virtual void ReachedEndOfPath()
    {
        if (m_sceneNode == null)
        {
            GARLETORDebug.LogError("Why is there not a valid scene node?");
        }
        if (m_sceneNode.m_next != null)
        {
            m_sceneNode.m_next.AttachCharacter(gameObject);
        }
    }

    /// <summary>
    /// Evaluated only for the level's main player with an accelerator. The same begin-angle
    /// threshold both starts and stops sliding.
    /// </summary>
    private void UpdateSlide(Vector3 hitNormal)
    {
        if (m_movementAccelerator != null && Singleton<LevelManager>.Exists && Singleton<LevelManager>.Instance.MainPlayer.go == gameObject)
        {
            // only slide if we are hitting the ground
            // and the angle of the ground exceeds some threshold
            // hit normal is normalized
            bool wantToSlide = false;
            bool wantToStopSliding = false;

            float cosBeginAngle = Mathf.Cos(Mathf.Deg2Rad * m_movementAccelerator.slidingBeginAngle);
            float dot = Vector3.Dot(hitNormal, Vector3.up);
            float hitNormalDotLookVector = Vector3.Dot(Vector3.right, hitNormal);
            // A normal leaning toward -x means the slope does not descend in the forward
            // direction.
            bool facingWrongDirection = hitNormalDotLookVector < 0 ? true : false;

            // we are not currently sliding
            if (!m_movementAccelerator.sliding)
            {
                // A slide starts on ground leaning toward +x and steeper than the begin angle.
                // With a begin angle of 30 the cosine is 0.866, so a 40-degree slope with dot
                // 0.766 starts a slide.
                if (IsGrounded && !facingWrongDirection && dot < cosBeginAngle)
                {
                    wantToSlide = true;
                }
            }
            else
            {
                // Sliding stops on leaving the ground, on a normal leaning toward -x, or on a
                // slope no steeper than the begin angle.
                if (!IsGrounded || facingWrongDirection || (dot >= cosBeginAngle))
                {
                    wantToStopSliding = true;
                }
            }

            if (wantToSlide)
            {
                m_movementAccelerator.sliding = true;
                RulesManager.GetRulesMixin(gameObject).OnEvent("begin_slide", gameObject, gameObject, null);
                // Starting a slide also turns the character forward, if CanSetDirection allows it.
                SetDirectionForward();
            }
            if (wantToStopSliding)
            {
                m_movementAccelerator.sliding = false;
                RulesManager.GetRulesMixin(gameObject).OnEvent("end_slide", gameObject, gameObject, null);
            }
        }
    }

    /// <summary>
    /// Grounded state comes from CharacterController.isGrounded. The method fires falling and
    /// landing transitions, updates the ground collider, evaluates sliding, and sets m_groundCast
    /// for the height computation in Update.
    /// </summary>
    protected override void GroundRaycastUpdate()
    {
        bool wasGrounded = TheCharacterController.isGrounded;
        Collider collider = m_characterColliderLastHit != null ? m_characterColliderLastHit.collider : null;
        GroundHit = null;
        // Pause detection happens before the airborne branch so the resume frame is skipped there.
        if (!m_Paused && Time.timeScale <= 0.0f)
        {
            m_Paused = true;
        }

        if (!wasGrounded)
        {
            if (Time.timeScale > 0.0f)
            {
                if (!m_Paused)
                {
                    // Falling fires on the grounded-to-airborne transition, except during a lob.
                    if (m_isGrounded && !IsCurrentMovementBehaviour<MovementLob>())
                    {
                        m_entityController.OnFalling.Invoke(null);
                    }
                    m_isGrounded = false;
                }
                else
                {
                    m_Paused = false;
                }
            }
        }
        else
        {
            bool wasGrounded2 = wasGrounded;
            GroundHit = m_characterColliderLastHit.point;

            if (wasGrounded2 || IsCurrentMovementBehaviour<MovementFlying>())
            {
                // On a new ground collider, its PlatformCollider, if any, is told the character
                // changed platform.
                if (m_groundCollider != collider)
                {
                    m_groundCollider = collider;
                    m_platformCollider = m_groundCollider.GetComponent<PlatformCollider>();
                    if (m_platformCollider != null)
                    {
                        m_platformCollider.OnChangedPlatform(gameObject);
                    }
                }
            }

            // Landing on the airborne-to-grounded transition fires OnGrounded, then the platform's
            // land callback.
            if (wasGrounded2 && !m_isGrounded)
            {
                m_entityController.OnGrounded.Invoke(null);
                if (m_platformCollider != null)
                {
                    m_platformCollider.OnCharacterLand(gameObject);
                }
            }
            if (m_isGrounded && !wasGrounded2 && !IsCurrentMovementBehaviour<MovementLob>())
            {
                m_entityController.OnFalling.Invoke(null);
            }

            m_isGrounded = wasGrounded2;
        }

        // Slide evaluation uses the last hit normal whether grounded or not.
        if (m_characterColliderLastHit != null)
        {
            UpdateSlide(m_characterColliderLastHit.normal);
        }

        if (m_isGrounded)
        {
            m_groundCast = GroundHit;
        }
        else
        {
            Vector3 position = cachedTransform.position;
            // Shift binds tighter than OR, so the mask is the union of the three layer bits.
            int layerMask = 1 << LayerMask.NameToLayer("Ground") | 1 << LayerMask.NameToLayer("PassThrough") | 1 << LayerMask.NameToLayer("Breakable");
            Vector3 offset = new Vector3(0.0f, 3.0f, 0.0f);
            RaycastHit hit;
            // The airborne cast starts 3 units up and runs 30 units along gravity, so ground up to
            // about 27 units below is found.
            if (Physics.Raycast(position + offset, m_gravityDirection, out hit, 30.0f, layerMask))
            {
                m_groundCast = hit.point;
            }
            else
            {
                m_groundCast = null;
            }
        }
    }

    /// <summary>
    /// Casts only once every m_raycastIntervals calls; with an interval of 3, every third call.
    /// Between casts, the previous result stands.
    /// </summary>
    protected override void CeilingRaycastUpdate()
    {
        m_ceilingRaycastIntervalCounter++;
        if (m_ceilingRaycastIntervalCounter >= m_raycastIntervals)
        {
            m_ceilingRaycastIntervalCounter = 0;
            // The cast starts 2.5 units along the character's up and reaches 3 units against
            // gravity, hitting the Ground layer only.
            Vector3 castOffset = cachedTransform.up * 2.5f;
            Vector3 characterPos = cachedTransform.position + castOffset;
            Debug.DrawLine(characterPos, characterPos + (-m_gravityDirection * 3.0f), Color.blue);

            int layerMask = 1 << LayerMask.NameToLayer("Ground");
            RaycastHit hit;
            if (Physics.Raycast(characterPos, -m_gravityDirection, out hit, 3.0f, layerMask))
            {
                Debug.DrawLine(characterPos, characterPos + (-m_gravityDirection * 3.0f), Color.green);
                m_ceilingCast = hit.point;
                Debug.DrawLine(characterPos, hit.point, Color.red);
            }
            else
            {
                m_ceilingCast = null;
            }

            if (m_ceilingCast != null)
            {
                // OnHitCeiling fires only when a ceiling newly appears, not on each cast that
                // still sees it.
                if (m_hitCeiling == false)
                {
                    m_entityController.OnHitCeiling.Invoke(null);
                }
                m_hitCeiling = true;
            }
            else
            {
                m_hitCeiling = false;
            }
        }
    }

    /// <summary>
    /// Recycles the entity once it is farther than the limit from the main player, or from its own
    /// first position when there is no main player, after firing each configured expiry event.
    /// </summary>
    void CheckDistanceTravelled()
    {
        if (m_originPosition == Vector3.zero)
        {
            m_originPosition = cachedTransform.position;
        }

        Vector3 endPosition = m_originPosition;
        if (LevelManager.Exists && LevelManager.Instance.MainPlayer != null)
        {
            endPosition = LevelManager.Instance.MainPlayer.go.transform.position;
        }

        // Zero or infinity disables the check. The limit is squared, so a range of 50 is stored as
        // 2500.
        if (m_maxDistanceSqr != float.PositiveInfinity && m_maxDistanceSqr != 0.0f)
        {
            if ((cachedTransform.position - endPosition).sqrMagnitude > m_maxDistanceSqr)
            {
                RulesMixin mixin = RulesSystemCallbacks.Instance.GetRulesMixin(gameObject);
                for (int i = 0, length = m_objectDefinition.distanceExpiredEvents.Count; i < length; ++i)
                {
                    mixin.OnEvent(m_objectDefinition.distanceExpiredEvents[i], gameObject, gameObject, null);
                }
                EntityObjectManager.Instance.Recycle(gameObject);
            }
        }
    }

    /// <summary>
    /// Clears the desired position once within 1 unit; the zero vector means no desired position.
    /// </summary>
    void CheckDesiredPosition()
    {
        if (m_desiredPosition != Vector3.zero)
        {
            if ((cachedTransform.position - m_desiredPosition).sqrMagnitude <= 1.0f)
                m_desiredPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Direction changes need no stun, a living character and a running game speed.
    /// </summary>
    bool CanSetDirection()
    {
        return accessor.combatData.rulesMixin.GetModifier(ModifierType.Stun) == 0 &&
            accessor.combatData.IsAlive && GameManager.Instance.GameSpeed > 0f;
    }

    /// <summary>
    /// The flag and animator turn immediately; the transform turns a frame later in
    /// DelaySetDirection.
    /// </summary>
    public void SetDirectionForward()
    {
        if (!movingForward && CanSetDirection())
        {
            movingForward = true;
            AnimationControllerRef.ForceInput("Turn", movingForward);
            StartCoroutine(DelaySetDirection());
        }
    }

    public void SetDirectionBackwards()
    {
        // Unlike SetDirectionForward, turning backward is also refused while sliding.
        if (movingForward && !m_movementAccelerator.sliding && CanSetDirection())
        {
            movingForward = false;
            AnimationControllerRef.ForceInput("Turn", movingForward);
            StartCoroutine(DelaySetDirection());
        }
    }

    public void ReverseDirection()
    {
        if (CanSetDirection())
        {
            movingForward = !movingForward;
            AnimationControllerRef.ForceInput("Turn", movingForward);
            StartCoroutine(DelaySetDirection());
        }
    }

    /// <summary>
    /// Waits one frame, then faces forwardHeading or its negation. The heading is recaptured from
    /// the transform unless it is exactly right or left. The player's acceleration factor is reset
    /// to 0 so it eases back up.
    /// </summary>
    IEnumerator DelaySetDirection()
    {
        yield return null;
        if (forwardHeading != Vector3.right && forwardHeading != Vector3.left)
        {
            forwardHeading = cachedTransform.forward;
        }
        if (movingForward)
        {
            cachedTransform.forward = forwardHeading;
        }
        else
        {
            cachedTransform.forward = -forwardHeading;
        }

        if (m_movementAccelerator != null)
        {
            m_accelerationFactor = 0.0f;
        }
    }

    /// <summary>
    /// By default, we set the direction of the player by only accessing the yaw. This causes a problem, if the
    /// player finishes falling, moves up a ramp and starts descending, they may be allowed to reverse direction,
    /// even if the slope is no longer valid. This will force the pitch to match.
    /// </summary>
    public void ForceDirectionVector()
    {
        // Uses the stored forwardHeading as is, without the recapture DelaySetDirection may do.
        if (movingForward)
        {
            cachedTransform.forward = forwardHeading;
        }
        else
        {
            cachedTransform.forward = -forwardHeading;
        }
    }

    /// <summary>
    /// With a fixed camera, movement is refused at the screen edge in the travel direction.
    /// Otherwise forward movement is allowed, and backward movement is refused only at the left
    /// edge.
    /// </summary>
    public bool CanMoveRelativeToCameraFraming()
    {
        if (LevelManager.Exists && LevelManager.Instance.GameplayCamera.GetCurrentCameraPolicy().CameraPolicy.policyType == CameraPolicyType.FIXED)
        {
            if (movingForward)
            {
                if (!WorldObjectHelpers.IsOnRightEdgeOfScreen(this.cachedTransform.position))
                {
                    return true;
                }
                return false;
            }
            else
            {
                if (!WorldObjectHelpers.IsOnLeftEdgeOfScreen(this.cachedTransform.position))
                {
                    return true;
                }
                return false;
            }
        }
        return movingForward || !WorldObjectHelpers.IsOnLeftEdgeOfScreen(this.cachedTransform.position);
    }

    /// <summary>
    /// Samples the spline at 0%, 10% and so on up to 90% (or 100% down to 10% when reversed) plus
    /// the end point, giving up to 11 points, then drops the points before the nearest one ahead of
    /// the character.
    /// </summary>
    List<Vector3> CalculatePathPointsFromSpline(Transform[] splineControlPoints, int direction, Vector3 offset)
    {
        List<Vector3> pathPoints = new List<Vector3>();

        for (int i = 0; i < 10; i++)
        {
            float value = 0;
            if (direction == 1)
            {
                value = 10 * i;
            }
            else
            {
                value = 100 - (10 * i);
            }
            // Percent is converted to the 0 to 1 parameter iTween.PointOnPath takes.
            value *= 0.01f;
            Vector3 point = iTween.PointOnPath(splineControlPoints, value);
            if (!pathPoints.Contains(point))
            {
                pathPoints.Add(point + offset);
            }
        }

        // The end point is parameter 1 for forward sampling and 0 for reversed.
        float endValue = 0;
        if (direction == 1)
        {
            endValue = 100;
        }
        endValue *= 0.01f;
        Vector3 endPoint = iTween.PointOnPath(splineControlPoints, endValue);
        if (!pathPoints.Contains(endPoint))
        {
            pathPoints.Add(endPoint + offset);
        }

        // The last point is the default, kept when no point lies ahead within a shorter distance.
        float closestPointSqrMagnitude = (pathPoints[pathPoints.Count - 1] - cachedTransform.position).sqrMagnitude;
        int closestPointIndex = pathPoints.Count - 1;
        for (int i = 0; i < pathPoints.Count; ++i)
        {
            // Only points in front of the character, with a positive dot against its forward, can
            // become the start.
            if (Vector3.Dot((pathPoints[i] - cachedTransform.position).normalized, cachedTransform.forward) > 0)
            {
                float sqrMagnitude = (pathPoints[i] - cachedTransform.position).sqrMagnitude;
                if (sqrMagnitude < closestPointSqrMagnitude)
                {
                    closestPointSqrMagnitude = sqrMagnitude;
                    closestPointIndex = i;
                }
            }
        }

        // For example, if index 3 is nearest ahead, points 0 to 2 are removed and 8 of 11 remain.
        if (closestPointIndex != 0 && pathPoints.Count > closestPointIndex)
        {
            pathPoints.RemoveRange(0, closestPointIndex);
        }

        for (int i = 1; i < pathPoints.Count; ++i)
        {
            Debug.DrawLine(pathPoints[i], pathPoints[i - 1], Color.white);
        }

        return pathPoints;
    }

    /// <summary>
    /// Acts only when the spline changes. The old spline's length is banked into the
    /// previous-scenes distance, and the path points are resampled.
    /// </summary>
    public virtual void SetSplinePath(Spline spline, Transform[] compiledSplinePath)
    {
        if (m_splinePath != spline)
        {
            if (m_splinePath != null)
            {
                m_totalPreviousScenesDist += m_splinePath.PathLength;
            }

            m_splinePath = spline;
            m_splinePathIndex = 0;
            splinePathLength = m_splinePath.PathLength;

            // determine if we are going down the path in the same or opposite direction of the path
            // and then we can set direction properly
            int sameDirecction = 1;
            float dot = Vector3.Dot(cachedTransform.forward, -spline.PathDirection);
            // A dot above 0.5 means the character faces within 60 degrees of the reversed path
            // direction, so points are sampled from the end back.
            if (dot > 0.5f)
            {
                sameDirecction = -1;
            }

            m_pathPoints = CalculatePathPointsFromSpline(spline.m_controlPoints, sameDirecction, Vector3.zero);
        }
    }

    /// <summary>
    /// Moves the plane along its normal by distance, then tests each control-point segment of each
    /// spline in order and returns the first intersection found. Otherwise it returns whatever the
    /// last test wrote to point, or null if no segment was tested.
    /// </summary>
    Vector3? SplinePlaneContactPoint(Vector3 planePoint, Vector3 planeNormal, float distance, List<Spline> splines)
    {
        planePoint += planeNormal * distance;

        Vector3? point = null;

        foreach (Spline spline in splines)
        {
            for (int i = 1; i < spline.m_controlPoints.Length; ++i)
            {
                Transform transform = spline.m_controlPoints[i - 1];
                Transform nextTransform = spline.m_controlPoints[i];

                Vector3 lineDirection = nextTransform.position - transform.position;
                Debug.DrawLine(transform.position, nextTransform.position);

                if (MathHelper.LinePlaneIntersection(out point, transform.position, lineDirection, planeNormal, planePoint))
                {
                    return point;
                }
            }
        }

        return point;
    }

    /// <summary>
    /// Starts a lob toward desiredLane. It refuses without a scene node, during a lob, for a
    /// negative lane, or when none of up to three nodes from the previous one has data for that
    /// lane.
    /// </summary>
    bool MoveByRail(int desiredLane, float swipeSpeed, bool useVelocity = true)
    {
        if (m_sceneNode == null)
        {
            return false;
        }

        if (IsCurrentMovementBehaviour<MovementLob>())
        {
            return false;
        }

        CommonSceneNode node = m_sceneNode;
        if (m_sceneNode.m_prev != null)
        {
            node = m_sceneNode.m_prev;
        }

        List<Spline> splines = new List<Spline>();
        for (int i = 0; i < 3; ++i)
        {
            if (node == null)
            {
                break;
            }
            if (desiredLane < 0)
            {
                break;
            }

            CommonSceneNode.LaneData laneData = node.GetLaneData(desiredLane);
            if (laneData == null)
            {
                // we only account for swiping up if the current lane actually has the same scene node.
                node = node.m_next;
                continue;
            }

            splines.Add(laneData.splinePath);
            node = node.m_next;
        }

        if (splines.Count <= 0)
        {
            return false;
        }

        Vector3? point = null;

        MovementLobTuning tuning = GetMovementBehaviour<MovementLob>().GetBestLobSettings();
        string context = "up";
        // A desired lane below the current one selects the "down" lob tuning.
        if (m_currentLaneID > desiredLane)
        {
            context = "down";
        }

        MovementLobTuning.MovementLob lobSettings = null;
        foreach (MovementLobTuning.MovementLob lobTuning in tuning.movementLobList)
        {
            if (lobTuning.context == context)
            {
                lobSettings = lobTuning;
                break;
            }
        }

        float swipeFactor = swipeSpeed;
        if (useVelocity)
        {
            float maxSwipeSpeed = lobSettings.maxSwipeSpeed;
            // The swipe speed is scaled by the tuned maximum. For example, height 4 and swipe 6 of
            // max 12 give a factor of 0.5 and a jump height of 2.
            swipeFactor = Mathf.Clamp01(swipeSpeed / maxSwipeSpeed);
        }

        // Fixed-height tuning ignores swipe strength.
        if (lobSettings.fixedHeight == true)
        {
            swipeFactor = 1.0f;
        }

        float height = lobSettings.height;

        float jumpHeight = height * swipeFactor;

        MovementLob lobMovement = GetMovementBehaviour<MovementLob>();
        lobMovement.m_jumpHeight = jumpHeight;
        lobMovement.m_tuningContext = context;
        SetMovementBehaviour(lobMovement, false);

        return true;
    }

    /// <summary>
    /// Forces an "up" lob, using force directly as the height factor and scaling by the
    /// JumpHeightPercent modifier. For example, height 4, force 1 and modifier 25 give 5.
    /// </summary>
    public void ForceMovementLobBehavior(float force)
    {
        MovementLobTuning tuning = GetMovementBehaviour<MovementLob>().GetBestLobSettings();
        string context = "up";

        MovementLobTuning.MovementLob lobSettings = null;
        foreach (MovementLobTuning.MovementLob lobTuning in tuning.movementLobList)
        {
            if (lobTuning.context == context)
            {
                lobSettings = lobTuning;
                break;
            }
        }

        float swipeFactor = force;
        if (lobSettings.fixedHeight == true)
        {
            swipeFactor = 1.0f;
        }

        float height = lobSettings.height;
        float jumpHeight = height * swipeFactor * (1.0f + (rulesMixin.GetModifier(ModifierType.JumpHeightPercent) * 0.01f));
        MovementLob lobMovement = GetMovementBehaviour<MovementLob>();
        lobMovement.m_jumpHeight = jumpHeight;
        lobMovement.m_tuningContext = context;
        SetMovementBehaviour(lobMovement, true);
    }

    public void StartMovementSplineBehaviour(GameObject spline)
    {
        MovementSpline splineMovement = GetMovementBehaviour<MovementSpline>();
        splineMovement.SetSpline(spline);
        SetMovementBehaviour(splineMovement, false);
    }

    /// <summary>
    /// Tries lanes above the current one up to lane 2, stopping at the first lob that starts. If
    /// none does, it lobs within the current lane.
    /// </summary>
    public void MoveUpRail(float swipeSpeed, bool useVelocity = true)
    {
        // no multi jump during no_jump period
        if (rulesMixin.GetModifier(ModifierType.JumpDisable) > 0 || !accessor.combatData.IsAlive)
        {
            return;
        }

        // In the air, a swipe up raises the "multiJump" rules event instead of changing lanes.
        if (!m_isGrounded)
        {
            rulesMixin.OnEvent("multiJump", gameObject, gameObject, null);
            return;
        }

        bool movedUpLane = false;
        for (int i = m_currentLaneID + 1; i < 3; ++i)
        {
            if (MoveByRail(i, swipeSpeed, useVelocity))
            {
                m_entityController.OnEvent(m_entityController.OnMoveUp, null);
                movedUpLane = true;
                break;
            }
        }

        if (!movedUpLane)
        {
            if (MoveByRail(m_currentLaneID, swipeSpeed, useVelocity))
            {
                m_entityController.OnEvent(m_entityController.OnMoveUp, null);
            }
        }
    }

    /// <summary>
    /// Called when falling begins. It tries each lower lane from nearest downward with a swipe
    /// speed of 1, which gives 1 divided by the tuned maximum speed. The loop does not break, but
    /// MoveByRail refuses while a lob is current.
    /// </summary>
    public void MoveDownRail()
    {
        for (int i = m_currentLaneID - 1; i >= 0; --i)
        {
            if (MoveByRail(i, 1.0f))
            {
                m_entityController.OnEvent(m_entityController.OnMoveDown, null);
            }
        }
    }

    /// <summary>
    /// Does nothing for entities without an accelerator.
    /// </summary>
    public void Accelerate(bool enable)
    {
        if (m_movementAccelerator != null)
        {
            m_movementAccelerator.Accerate(enable);
        }
    }

    /// <summary>
    /// Anchors the tether at the current position; the maximum distance stays at its last value, or
    /// 30 if never set.
    /// </summary>
    public void TetherMode(bool enable)
    {
        m_tether.active = enable;
        m_tether.startPosition = this.cachedTransform.position;
    }

    public bool IsTetherActive()
    {
        return m_tether.active;
    }

    /// <summary>
    /// Sets both ends, then derives the maximum distance from them.
    /// </summary>
    public void ActivateTether(Vector3 startPosition, Vector3 endPosition)
    {
        m_tether.active = true;
        m_tether.startPosition = startPosition;
        m_tether.endPosition = endPosition;
        m_tether.SetDistance();
    }

    void entityEvent_OnDeath(Hashtable data)
    {

    }

    void entityEvent_OnFalling(Hashtable data)
    {
        MoveDownRail();
    }

    void entityEvent_OnHitCeiling(Hashtable data)
    {

    }

    void followPathBehaviourEvent_OnBehaviourFinish()
    {
        SetMovementBehaviour<MovementAdvance>();
    }

    void splineBehaviourEvent_OnBehaviourFinish()
    {
        SetMovementBehaviour<MovementAdvance>();
    }

    void targetBehaviourEvent_OnBehaviourFinish()
    {
        SetMovementBehaviour<MovementAdvance>();
    }

    /// <summary>
    /// The main player returns to following the path from m_pathPoints after a lob; other entities
    /// resume advancing.
    /// </summary>
    void lobBehaviourEvent_OnBehaviourFinish()
    {
        if (LevelManager.Exists && LevelManager.Instance.MainPlayer.go == gameObject)
        {
            AttachToPath();
        }
        else
        {
            SetMovementBehaviour<MovementAdvance>();
        }
    }

    /// <summary>
    /// Dead entities go to MovementDying; entities without combat data or still alive go to
    /// MovementAdvance.
    /// </summary>
    void FinishBehavior_SwitchToDefault()
    {
        if (accessor.combatData != null && !accessor.combatData.IsAlive)
        {
            SetMovementBehaviour<MovementDying>();
        }
        else
        {
            SetMovementBehaviour<MovementAdvance>();
        }
    }

    /// <summary>
    /// Draws three crossing 2-unit lines centred on p along the world axes.
    /// </summary>
    public void DebugDrawLocator(Vector3 p, Color lineColor)
    {
        Debug.DrawLine(p - Vector3.left, p + Vector3.left, lineColor);
        Debug.DrawLine(p - Vector3.up, p + Vector3.up, lineColor);
        Debug.DrawLine(p - Vector3.forward, p + Vector3.forward, lineColor);
    }

    /// <summary>
    /// For the main player, shows the travelled distance to two decimals, 6 units above the
    /// character.
    /// </summary>
    private void OnDrawGizmos()
    {
        if ((LevelManager.Exists) && (null != LevelManager.Instance.MainPlayer) &&
            (LevelManager.Instance.MainPlayer.go == gameObject))
        {
            Vector3 hudPosition = this.cachedTransform.position;

            hudPosition.y += 6;
            string hudMessage = string.Format("{0:0.00}", TotalDistanceTravelled);

            TextGizmo.Draw(hudPosition, hudMessage);
        }
    }
}
