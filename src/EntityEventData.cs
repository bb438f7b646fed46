/*
 * Constant string keys naming entries in entity event data, such as target, killer or attacker.
 */
using UnityEngine;
public class EntityEventData
{
    public static string ENTITY_DATA_TARGET = "TARGET";
    public static string ENTITY_DATA_ANGLE = "ANGLE";
    public static string ENTITY_DATA_KILLER = "KILLER";
    public static string ENTITY_DATA_ATTACKER = "ATTACKER";
    public static string ENTITY_DATA_COLLISION_MESSAGE = "COLLISION_MESSAGE";
    public static string ENTITY_DATA_CREATOR = "CREATOR";
    public static string ENTITY_DATA_UPPERBODY = "UPPERBODY";
}
