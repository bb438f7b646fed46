/*
 * Stores the arguments of one deferred VFXManager.PlayVFX call; QueueVFX fills an entry taken from
 * the shared pool, and VFXManager.Update replays it and returns it. Clear resets every field, so a
 * recycled entry carries no stale trigger, target or status.
 */
using TalviNia;
using UnityEngine;

/// <summary>
/// container class to avoid requesting VFX per LateUpdate
/// </summary>
public class VFXQueueEntry
  {
    public Rules.VFXTrigger _vfxTrigger;
    public Transform _target;
    public Rules.StatusInstance _status;
    public Vector3 _WorldSpaceCoord;

    public VFXQueueEntry() {
      // A new entry starts in the same state as a recycled one.
      Clear(this);
    }

    public VFXQueueEntry(Rules.VFXTrigger vfxTrigger, Transform target, Rules.StatusInstance status, Vector3 WorldSpace) {
      _vfxTrigger = vfxTrigger;
      _target = target;
      _status = status;
      _WorldSpaceCoord = WorldSpace;
    }

    public static VFXQueueEntry Create() {
      return new VFXQueueEntry();
    }

    public static void Clear(VFXQueueEntry vfxQE) {
      vfxQE._vfxTrigger = null;
      vfxQE._target = null;
      vfxQE._status = null;
      vfxQE._WorldSpaceCoord = Vector3.zero;
    }

    public static IPool<VFXQueueEntry> pool = PoolHelper.Create<VFXQueueEntry>(Create, Clear, 32);
  }
