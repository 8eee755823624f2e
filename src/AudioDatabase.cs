/*
 * Looks up audio clips by name through the generic cache database.
 */
using UnityEngine;

public class AudioDatabase : CacheDatabase<AudioClip> {}
