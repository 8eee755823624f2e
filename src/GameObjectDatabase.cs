/*
 * Specializes CacheDatabase for GameObject entries and adds no members.
 */
using UnityEngine;

public class GameObjectDatabase : CacheDatabase<GameObject>
{
}
