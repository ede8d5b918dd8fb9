/*
 * Shared compile-time integer constants; every member is const, so they are read through the type
 * and the MonoBehaviour base adds no behavior.
 */
using UnityEngine;

public class ConstValue : MonoBehaviour
{
	public const int baseActorId = 10000;

	public const int baseItemId = 1000000;

	public const int maxFavor = 30000;

	public const int baseWorldDateSize = 10;

	public const int homeBuildingsDateSize = 20;

	public const int goodSocialSize = 12;

	public const int badSocialSize = 2;

	public const int maxXXValue = 200;

	public const int babyAge = 3;

	public const int doChangeAge = 6;

	public const int fatherAge = 30;

	public const int actorMinAge = 14;

	/// <summary>
	/// Warehouse passes this same value as a literal actor id for stored items, so changing it here
	/// alone would not change that.
	/// </summary>
	public const int warehouseId = -999;

	public const int maxMianQi = 8000;

	public const int gongFaPowerLevel = 5;

	public const int skillBattleObbs = 20;

	public const int qiLevelDamage = 50;

	public const int qiLevelDef = 20;

	public const int brotherhoodSize = 9;

	public const int maxBattleRange = 90;

	public const int minBattleRange = 20;

	public const int faceSize = 14;

	public const int baseFaceSize = 8;

	public const int faceColorSize = 8;

	public const int worldMapSize = 55;

	public const int cricketSize = 37;

	public const int readUseTime = 10;

	public const int syudyUseTime = 20;

	public const int maxShopLevel = 5000;

	public const int maxWariness = 400;
}
