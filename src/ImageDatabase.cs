/*
 * A Sprite-typed CacheDatabase that can be created as an asset from the Data menu.
 */
using UnityEngine;

[CreateAssetMenu(menuName = "Data/Image Database")]
public class ImageDatabase : CacheDatabase<Sprite>
{
}
