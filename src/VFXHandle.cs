/*
 * Wraps one pooled effect instance (its particle systems, trail helpers and light controllers) and
 * drives it through a small lifecycle. Initialize caches the child components and resets the
 * handle to inactive. VFXManager.PlayVFX positions the handle and then calls SetOccupied, which
 * starts emission and enters Delay; LateUpdate moves it to Playing once the delay passes, then
 * returns it to Available once ParticleEmissionCompleted finds nothing still running.
 * MarkForRemoval either shuts the handle down at once or stops emission so that running particles
 * can finish. m_handleStatus tracks whether the pool may reuse the handle, and m_state tracks the
 * play phase.
 */
using UnityEngine;
using Rules;
using System.Runtime.CompilerServices;
using TalviNia;

public class VFXHandle : MonoBehaviour {

  public enum VFXPlayState
  {
    Idle,
    Delay,
    Playing,
  }

  private VFXPlayState m_state = VFXPlayState.Idle;
  /// <summary>
  /// Counts up through the Delay phase and is zeroed when the delay ends.
  /// </summary>
  private float m_timer = 0;
  public float m_delay = 0;
  public VFXPlayType m_playType;
  public bool m_forceStop = false;
  public bool m_resetOnStart;
  private VFXLightController[] m_lightControllers;

  public FollowTarget FollowTargetComponent => m_followTarget;

  private ParticleSystem[] m_particleSystems = new ParticleSystem[0];
  private TrailRenderHelper[] m_trailRenderers = new TrailRenderHelper[0];
  /// <summary>
  /// Accumulates through Delay and Playing and drops back to 0 on the first Idle LateUpdate; the
  /// manager compares it to pick the longest-running handle to reuse.
  /// </summary>
  private float m_lifeTimer = 0;

  private FollowTarget m_followTarget = null;

  public bool Available => m_handleStatus == VFXHandleStatus.Available;
  public float LifeTimer => m_lifeTimer;

  public void Initialize() {
    using (Benchmark.Start("VFXHandle:Initialize")) {
      m_followTarget = gameObject.AddComponent<FollowTarget>();
      // Only components active at this point are cached, and these arrays stay fixed for the
      // handle's life.
      m_particleSystems = GetComponentsInChildren<ParticleSystem>();
      m_trailRenderers = GetComponentsInChildren<TrailRenderHelper>();
      m_lightControllers = GetComponentsInChildren<VFXLightController>();

      // Must follow the AddComponent above, because Reset dereferences m_followTarget.
      Reset();
    }
  }

  public void Reset() {
    using (Benchmark.Start("VFXHandle:Reset")) {
      m_handleStatus = VFXHandleStatus.Available;

      SetEmit(false);
      for (int i = 0; i < m_particleSystems.Length; i++) {
        ParticleSystem ps = m_particleSystems[i];
        ps.gameObject.SetActive(false);
      }

      for (int i = 0; i < m_trailRenderers.Length; i++) {
        TrailRenderHelper tr = m_trailRenderers[i];
        tr.gameObject.SetActive(false);
      }


      m_state = VFXPlayState.Idle;
      m_followTarget.m_target = null;
      gameObject.SetActive(false);
    }
  }

  public void LateUpdate() {
    using (Benchmark.Start("VFXHandle:LateUpdate")) {
      switch (m_state) {
      case VFXPlayState.Idle:
        m_lifeTimer = 0;
        // nothing to do
        break;
      case VFXPlayState.Delay:
        m_lifeTimer += Time.deltaTime;
        // With m_delay 0.5 and frames of 0.2 s, the timer goes 0.2, 0.4, 0.6, and the fourth
        // LateUpdate switches to Playing; a delay of 0 switches on the first.
        if (m_delay != 0 && m_timer < m_delay)
          m_timer += Time.deltaTime;
        else {
          m_timer = 0;          
          for (int i = 0; i < m_lightControllers.Length; i++) {
            m_lightControllers[i].Toggle();
          }
          m_state = VFXPlayState.Playing;
        }
        break;
      case VFXPlayState.Playing:
        m_lifeTimer += Time.deltaTime;
        
        // Completion teardown deactivates the root and frees the handle, but it does not touch
        // child objects or emission.
        var complete = ParticleEmissionCompleted();
        if (complete) {
          m_handleStatus = VFXHandleStatus.Available;
          m_state = VFXPlayState.Idle;
          m_followTarget.m_target = null;
          gameObject.SetActive(false);

        } else if (m_handleStatus != VFXHandleStatus.Dying && m_followTarget.m_target != null) {
          if (!m_followTarget.m_target.gameObject.activeSelf || !m_followTarget.m_target.gameObject.activeInHierarchy) {
            MarkForRemoval();
          }
        }
        break;
      }
    }
  }

  public void MarkForRemoval(bool stopImmediately = false) {
    using (Benchmark.Start("VFXHandle:MarkForRemoval")) {
      if (stopImmediately) {
        // Forces SetEmit(false) to deactivate every particle object, then restores the caller's
        // setting.
        bool forceTemp = this.m_forceStop;
        this.m_forceStop = true;
        m_handleStatus = VFXHandleStatus.Available;
        m_state = VFXPlayState.Idle;
        m_followTarget.m_target = null;
        gameObject.SetActive(false);
        SetEmit(false);
        this.m_forceStop = forceTemp;
      }
      else {
        m_handleStatus = VFXHandleStatus.Dying;
        // Jumps straight to Playing, so a handle still in Delay skips the rest of its delay and
        // its light toggle.
        m_state = VFXPlayState.Playing;
        SetEmit(false);
      }
    }
  }

  public void SetOccupied() {
    using (Benchmark.Start("VFXHandle:SetOccupied")) {
      m_handleStatus = VFXHandleStatus.InUse;
      // Emission starts now, even though LateUpdate still waits out m_delay before Playing.
      m_state = VFXPlayState.Delay;
      gameObject.SetActive(true);
      SetEmit(true);

      //Re-sync vfx triggers which should sync to end of current state machine animation
      foreach (VFXControlHelper control in gameObject.GetComponentsInChildren<VFXControlHelper>()) {
        control.Reset();
      }
    }
  }

  private enum VFXHandleStatus
  {
    Available,
    InUse,
    Dying
  }

  private VFXHandleStatus m_handleStatus = VFXHandleStatus.Available;

  private void SetEmit(bool emit) {
    using (Benchmark.Start("VFXHandle:SetEmit")) {
      DeviceStats.VFXQuality quality = DeviceQualityManager.Instance.VFXQualityLevel();
      for (int i = 0; i < m_particleSystems.Length; i++) {
        ParticleSystem ps = m_particleSystems[i];

        // && binds tighter than ||, so either tag test alone can disable the system; at high
        // quality, VFXHigh objects pass while VFXUltra objects are turned off.
        if (ps.gameObject.CompareTag("VFXHigh") && quality < DeviceStats.VFXQuality.high || ps.gameObject.CompareTag("VFXUltra") && quality < DeviceStats.VFXQuality.ultra) {
          // disable high and ultra tagged vfx based on the VFX quality setting
          ps.gameObject.SetActive(false);
          continue;
        }

        if (emit) {
          // Turning the object off and on restarts it from scratch.
          ps.gameObject.SetActive(false);
          ps.gameObject.SetActive(true);
        }

        if (emit && m_resetOnStart) {
          ps.Clear();
        }

        // Without m_forceStop, stopping leaves the objects active with emission off, so existing
        // particles can live out their lifetime.
        if (emit == false && m_forceStop) {
          ps.gameObject.SetActive(emit);
        }

        ps.enableEmission = emit;

        if (emit) {
          ps.Play();
        } else {
          ps.Stop();
        }
      }

      for (int i = 0; i < m_trailRenderers.Length; i++) {
        TrailRenderHelper tr = m_trailRenderers[i];

        if (tr.gameObject.CompareTag("VFXHigh") && quality < DeviceStats.VFXQuality.high || tr.gameObject.CompareTag("VFXUltra") && quality < DeviceStats.VFXQuality.ultra) {
          // disable high and ultra tagged vfx based on the VFX quality setting
          tr.gameObject.SetActive(false);
          continue;
        }

        if (emit) {
          tr.gameObject.SetActive(false);
          tr.gameObject.SetActive(true);
        }
        else
          tr.FadeOut();
      }
    }        
  }

  private bool ParticleEmissionCompleted() {
    using (Benchmark.Start("VFXHandle:ParticleEmissionCompleted")) {
      for (int i = 0; i < m_particleSystems.Length; i++) {
        ParticleSystem ps = m_particleSystems[i];
        bool anythingPlaying = ps.isPlaying;

        // edge case where we have no burst and stop playing due to a 0 count rate... need to treat it as completed...
        if (anythingPlaying && !ps.enableEmission && ps.particleCount == 0) {
          anythingPlaying = false;
        }

        // Inactive objects are ignored, so systems disabled by quality or a forced stop never hold
        // completion back.
        if (ps.gameObject.activeSelf && anythingPlaying) {
          return false;
        }
      }
      for (int i = 0; i < m_trailRenderers.Length; i++) {
        TrailRenderHelper tr = m_trailRenderers[i];
        if (tr.gameObject.activeSelf && tr.isPlaying) {
          return false;
        }
      }
      // Also true when the handle has no particle systems or trails.
      return true;
    }
  }

}
