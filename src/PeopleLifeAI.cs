/*
 * Runs the seasonal life simulation for every non-player character. DoPeopleTrunChange walks each
 * map part and place, splits the actors there into living (baseActors) and dead (dieActors), and
 * calls DoTrunAIChange for each living actor other than the main actor. DoTrunAIChange rolls that
 * actor's actions for the turn (self-care, healing friends, theft, poisoning, study, teaching,
 * romance, work and travel goals) with chances read from DateFile tables. Item and resource
 * transfers, social links and messages happen at once. Mood and fame deltas, moves, gang changes,
 * player events and resource windfalls are queued in shared fields by small helpers such as
 * AiMoodChange, AINeedMove and AISetEvent. After every part is done, DoPeopleTrunChange applies
 * those queues in a fixed order and clears UIDate.doAIChange, so DoTrunAIChange relies on the
 * setup that DoPeopleTrunChange performs before each place.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PeopleLifeAI : MonoBehaviour
{
	/// <summary>
	/// Registers this component as the shared PeopleLifeAI.instance, through which other code
	/// reaches the simulation; whichever Awake runs last is the instance used.
	/// </summary>
	private void Awake()
	{
		PeopleLifeAI.instance = this;
	}

	/// <summary>
	/// Decides one actor's actions for the current turn. partId and placeId are where the actor
	/// stands, mianActorId is the main actor, worldId is the world that owns partId (from
	/// GetPartWorldId), and mianActorItem is the main actor's inventory grouped by
	/// GetMianActorItem. It reads baseActors and dieActors, which DoPeopleTrunChange fills for this
	/// place before the call. Most results go into the queue fields that DoPeopleTrunChange applies
	/// afterwards.
	/// </summary>
	private void DoTrunAIChange(int actorId, int partId, int placeId, int mianActorId, int worldId, Dictionary<int, List<int>> mianActorItem)
	{
		// Bonus values by index 0 to 6, each added to or subtracted from a percentage roll later.
		// For example, index 1 raises poisoning and book-reading success, and index 6 affects item
		// loss, shop upgrades and resource windfalls.
		int[] actorResources = ActorMenu.instance.GetActorResources(actorId);
		// Snapshot of the inventory keys taken at the start of the turn. Later steps give, use and
		// lose items, so working from a copied list avoids enumerating a dictionary that changes,
		// and every list built from it reflects the starting inventory.
		List<int> itemIds = new List<int>(DateFile.instance.actorItemsDate[actorId].Keys);
		List<int> socialActors = new List<int>();
		// Social partners (types 301 to 312) are collected whenever actor field 6 is 0 or less,
		// and only on a 35% roll otherwise. When this is skipped socialActors stays empty, so no
		// one here counts as a friend this turn, and the help and visit goals further down have no
		// one to pick.
		if (int.Parse(DateFile.instance.GetActorDate(actorId, 6, false)) <= 0 || UnityEngine.Random.Range(0, 100) < 35)
		{
			// Each of the twelve social types 301..312 is checked with HaveLifeDate first, so
			// GetActorSocial is only called for types the actor actually has.
			for (int item = 0; item < 12; item++)
			{
				int socialTyp = 301 + item;
				if (DateFile.instance.HaveLifeDate(actorId, socialTyp))
				{
					socialActors.AddRange(DateFile.instance.GetActorSocial(actorId, socialTyp, false, false));
				}
			}
		}

		// Actors whose field 6 is exactly 1 follow this separate branch and leave the method at
		// the return at its end. None of the self-care, study, romance or travel logic below runs
		// for them.
		if (int.Parse(DateFile.instance.GetActorDate(actorId, 6, false)) == 1)
		{
			// Heals injuries, main-qi value and poison with power 1000. That is ten times the
			// strength used for gang members at home (power 100) further down.
			this.AIHealing(actorId, 1000, true, true, true);
			List<int> poisonItemIds = new List<int>();
			// Usable items (field 3 non-zero) of kind 30 are the ones this branch can poison with;
			// the normal branch collects the same kind as poisonItems.
			for (int i = 0; i < itemIds.Count; i++)
			{
				int itemId = itemIds[i];
				if (itemId > 0 && int.Parse(DateFile.instance.GetItemDate(itemId, 3, true)) != 0 && int.Parse(DateFile.instance.GetItemDate(itemId, 5, true)) == 30)
				{
					poisonItemIds.Add(itemId);
				}
			}
			List<int> targetActors = new List<int>();
			// Targets are all living actors at this place except the actor itself and anyone in
			// socialActors; if socialActors was not collected this turn, friends are targets too.
			for (int j = 0; j < this.baseActors.Count; j++)
			{
				int baseActorId = this.baseActors[j];
				if (baseActorId != actorId && !socialActors.Contains(baseActorId))
				{
					targetActors.Add(baseActorId);
				}
			}
			// In the main actor's part but not at the main actor's place, the actor spends the
			// turn moving toward the main place and does nothing else. From a place listed by
			// GetWorldMapNeighbor(range 0) it aims exactly there. From farther away there is a 50%
			// chance it aims at a random neighbour cell of that place instead.
			if (partId == DateFile.instance.mianPartId)
			{
				if (placeId != DateFile.instance.mianPlaceId)
				{
					if (DateFile.instance.GetWorldMapNeighbor(DateFile.instance.mianPartId, DateFile.instance.mianPlaceId, 0).Contains(placeId))
					{
						this.AIMoveToActor(actorId, partId, placeId, DateFile.instance.mianPartId, DateFile.instance.mianPlaceId, 0, 0, 0);
					}
					else
					{
						this.AIMoveToActor(actorId, partId, placeId, DateFile.instance.mianPartId, DateFile.instance.mianPlaceId, 50, 0, 0);
					}
					return;
				}
			}
			// Set only by the poison, robbery and fight outcomes below. Looting, roaming and place
			// draining leave it false, so they do not raise the part's danger value.
			bool didEvil = false;
			if (targetActors.Count > 0)
			{
				// With at least one target: half the time (when poison is carried) the actor tries
				// poisoning; otherwise robbery on 35%; otherwise a fight on 50%. The options are
				// exclusive, so at most one happens per turn.
				if (poisonItemIds.Count > 0 && UnityEngine.Random.Range(0, 100) < 50)
				{
					int victimId = targetActors[UnityEngine.Random.Range(0, targetActors.Count)];
					int poisonItemId = poisonItemIds[UnityEngine.Random.Range(0, poisonItemIds.Count)];
					// Success chance is (field 510 - 30) * 150 / 100 plus actorResources[1].
					// Example: field 510 = 60 gives 45, and a bonus of 10 makes it a 55% roll; a
					// field below 30 makes the base negative.
					if (UnityEngine.Random.Range(0, 100) < (int.Parse(DateFile.instance.GetActorDate(actorId, 510, true)) - 30) * 150 / 100 + actorResources[1])
					{
						// Turn events for the main actor are int arrays of event id, part, place,
						// acting actor and an optional value; here the value is field 999 of the
						// poison item.
						if (victimId == mianActorId)
						{
							this.aiTrunEvents.Add(new int[]
							{
								219,
								partId,
								placeId,
								actorId,
								int.Parse(DateFile.instance.GetItemDate(poisonItemId, 999, true))
							});
						}
						this.AISetMassage(6, actorId, partId, placeId, new int[]
						{
							int.Parse(DateFile.instance.GetItemDate(poisonItemId, 999, true)),
							0
						}, victimId, true);
						// The victim's mood falls by the item's field 103. The failed attempt
						// below halves that loss and costs the actor fame entry 105 instead of
						// using the item.
						this.AiMoodChange(victimId, -int.Parse(DateFile.instance.GetItemDate(poisonItemId, 103, true)));
						DateFile.instance.AIUseItem(false, actorId, victimId, poisonItemId, 0, true, true, 1);
					}
					else
					{
						if (victimId == mianActorId)
						{
							this.aiTrunEvents.Add(new int[]
							{
								220,
								partId,
								placeId,
								actorId
							});
						}
						this.AISetMassage(7, actorId, partId, placeId, new int[]
						{
							int.Parse(DateFile.instance.GetItemDate(poisonItemId, 999, true)),
							0
						}, victimId, true);
						this.AiMoodChange(victimId, -(int.Parse(DateFile.instance.GetItemDate(poisonItemId, 103, true)) / 2));
						this.AiFameChange(actorId, 105, 1, 0);
					}
					// Both parties are pinned. DoPeopleTrunChange skips any queued move for actors
					// in cantMoveActor, so neither leaves this place this turn.
					this.AICantMove(actorId);
					this.AICantMove(victimId);
					didEvil = true;
				}
				else if (UnityEngine.Random.Range(0, 100) < 35)
				{
					// Half the robberies take resources; the other half take or damage an item.
					int robbedId = targetActors[UnityEngine.Random.Range(0, targetActors.Count)];
					if (UnityEngine.Random.Range(0, 100) < 50)
					{
						// Random resource kind 0..6, since Range's integer upper bound is
						// exclusive. ResourceSize then takes 100 plus 30-50% of the holding,
						// capped at what the victim has.
						int stealTyp = UnityEngine.Random.Range(0, 7);
						int stealSize = this.ResourceSize(robbedId, stealTyp, 30, 50);
						// The main actor is only robbed when the take is at least 250, so small
						// thefts against the player are dropped with no effect at all.
						if (robbedId != mianActorId || stealSize >= 250)
						{
							// Against the main actor, half the time the robbery becomes a type-0
							// player event (content 205, the resource kind and the amount) instead
							// of being resolved here.
							if (robbedId == mianActorId && UnityEngine.Random.Range(0, 100) < 50)
							{
								this.AISetEvent(0, new int[]
								{
									0,
									actorId,
									205,
									actorId,
									stealTyp,
									stealSize
								});
							}
							else if (UnityEngine.Random.Range(0, 100) < 50)
							{
								// The remaining cases split 50/50 between a real transfer (message
								// 10, mood -2) and a failed attempt (message 11, mood -1); both
								// cost fame 103 below.
								if (robbedId == mianActorId)
								{
									this.aiTrunEvents.Add(new int[]
									{
										207,
										partId,
										placeId,
										actorId,
										stealTyp
									});
								}
								this.AISetMassage(10, actorId, partId, placeId, new int[]
								{
									0,
									stealTyp
								}, robbedId, true);
								this.AiMoodChange(robbedId, -2);
								// Moves stealSize of resource stealTyp from robbedId to actorId
								// immediately, not through the end-of-turn queues.
								UIDate.instance.ChangeTwoActorResource(robbedId, actorId, stealTyp, stealSize, true);
							}
							else
							{
								if (robbedId == mianActorId)
								{
									this.aiTrunEvents.Add(new int[]
									{
										214,
										partId,
										placeId,
										actorId
									});
								}
								this.AISetMassage(11, actorId, partId, placeId, new int[]
								{
									0,
									stealTyp
								}, robbedId, true);
								this.AiMoodChange(robbedId, -1);
							}
							this.AiFameChange(actorId, 103, 1, 0);
							this.AICantMove(actorId);
							this.AICantMove(robbedId);
							didEvil = true;
						}
					}
					else
					{
						// Only usable items (field 3 non-zero) of the victim can be taken; if the
						// victim has none, nothing happens and didEvil stays false.
						List<int> victimItems = new List<int>();
						List<int> victimItemIds = new List<int>(DateFile.instance.actorItemsDate[robbedId].Keys);
						for (int k = 0; k < victimItemIds.Count; k++)
						{
							int victimItemId = victimItemIds[k];
							if (victimItemId > 0 && int.Parse(DateFile.instance.GetItemDate(victimItemId, 3, true)) != 0)
							{
								victimItems.Add(victimItemId);
							}
						}
						if (victimItems.Count > 0)
						{
							int stolenItemId = victimItems[UnityEngine.Random.Range(0, victimItems.Count)];
							// Against the main actor, 75% of item thefts become a type-0 player
							// event carrying the item id.
							if (robbedId == mianActorId && UnityEngine.Random.Range(0, 100) < 75)
							{
								this.AISetEvent(0, new int[]
								{
									0,
									actorId,
									202,
									actorId,
									stolenItemId
								});
							}
							else if (int.Parse(DateFile.instance.GetItemDate(stolenItemId, 6, true)) == 1 || UnityEngine.Random.Range(0, 100) < 50)
							{
								// Items with field 6 equal to 1 always change hands. Other items
								// are taken on a 50% roll; otherwise they only lose one point of
								// durability (ChangeItemHp -1).
								if (robbedId == mianActorId)
								{
									this.aiTrunEvents.Add(new int[]
									{
										206,
										partId,
										placeId,
										actorId,
										int.Parse(DateFile.instance.GetItemDate(stolenItemId, 999, true))
									});
								}
								this.AISetMassage(14, actorId, partId, placeId, new int[]
								{
									0,
									int.Parse(DateFile.instance.GetItemDate(stolenItemId, 999, true))
								}, robbedId, true);
								this.AiMoodChange(robbedId, -int.Parse(DateFile.instance.GetItemDate(stolenItemId, 103, true)));
								// ChangeTwoActorItem moves one unit of the item from the victim to
								// the thief.
								DateFile.instance.ChangeTwoActorItem(robbedId, actorId, stolenItemId, 1, -1);
							}
							else
							{
								if (robbedId == mianActorId)
								{
									this.aiTrunEvents.Add(new int[]
									{
										208,
										partId,
										placeId,
										actorId,
										int.Parse(DateFile.instance.GetItemDate(stolenItemId, 999, true))
									});
								}
								this.AISetMassage(15, actorId, partId, placeId, new int[]
								{
									0,
									int.Parse(DateFile.instance.GetItemDate(stolenItemId, 999, true))
								}, robbedId, true);
								this.AiMoodChange(robbedId, -int.Parse(DateFile.instance.GetItemDate(stolenItemId, 103, true)) / 2);
								// The victim's mood loss here is half of field 103, and the item
								// stays with its owner.
								DateFile.instance.ChangeItemHp(robbedId, stolenItemId, -1, 0, true);
							}
							this.AiFameChange(actorId, 103, 1, 0);
							this.AICantMove(actorId);
							this.AICantMove(robbedId);
							didEvil = true;
						}
					}
				}
				else if (UnityEngine.Random.Range(0, 100) < 50)
				{
					// If the main actor is among the targets they are chosen 75% of the time,
					// since a roll of 75 or more falls through to a random target; otherwise a
					// random target is picked.
					int enemyId = (!targetActors.Contains(mianActorId) || UnityEngine.Random.Range(0, 100) >= 75) ? targetActors[UnityEngine.Random.Range(0, targetActors.Count)] : mianActorId;
					if (enemyId == mianActorId)
					{
						// A fight with the main actor is not simulated here; the actor is queued
						// under battle id 101 in UIDate.trunChangeBattleEnemys for the player's
						// battle.
						this.AIBattleToPlayer(actorId, 101);
					}
					else
					{
						List<int> actorIds = new List<int>
						{
							actorId
						};
						List<int> enemyIds = new List<int>
						{
							enemyId
						};
						// Every target older than 14 (field 11) sides with the enemy, and the
						// Contains check keeps the chosen enemy from being counted twice. The
						// attacker fights alone but with power multiplier 5 in DoAIBattle.
						for (int l = 0; l < targetActors.Count; l++)
						{
							int helperId = targetActors[l];
							if (int.Parse(DateFile.instance.GetActorDate(helperId, 11, false)) > 14)
							{
								if (!enemyIds.Contains(helperId))
								{
									enemyIds.Add(helperId);
								}
							}
						}
						this.DoAIBattle(actorId, enemyId, partId, placeId, actorIds, enemyIds, 5, 1);
					}
					this.AiFameChange(actorId, 106, 1, 0);
					this.AICantMove(actorId);
					this.AICantMove(enemyId);
					didEvil = true;
				}
			}
			else if (this.dieActors.Count > 0 && UnityEngine.Random.Range(0, 100) < 35 + actorResources[2])
			{
				// With nobody to target, the actor may loot a corpse at this place, on a chance of
				// 35 plus actorResources[2].
				int deadActorId = this.dieActors[UnityEngine.Random.Range(0, this.dieActors.Count)];
				if (UnityEngine.Random.Range(0, 100) < 50)
				{
					// Half the time a random resource kind 0..6 is taken from the corpse at 20-30%
					// (plus 100, capped by what remains). Otherwise one random item is taken, if
					// the dead actor holds any.
					int lootTyp = UnityEngine.Random.Range(0, 7);
					this.AISetMassage(9, actorId, partId, placeId, new int[]
					{
						0,
						lootTyp
					}, deadActorId, true);
					this.AiFameChange(actorId, 104, 1, 0);
					UIDate.instance.ChangeTwoActorResource(deadActorId, actorId, lootTyp, this.ResourceSize(deadActorId, lootTyp, 20, 30), true);
					this.AICantMove(actorId);
				}
				else if (DateFile.instance.actorItemsDate[deadActorId].Count > 0)
				{
					// The key list is copied so a random key can be picked by index.
					List<int> deadItems = new List<int>(DateFile.instance.actorItemsDate[deadActorId].Keys);
					int deadItemId = deadItems[UnityEngine.Random.Range(0, deadItems.Count)];
					this.AISetMassage(13, actorId, partId, placeId, new int[]
					{
						0,
						int.Parse(DateFile.instance.GetItemDate(deadItemId, 999, true))
					}, deadActorId, true);
					this.AiFameChange(actorId, 104, 1, 0);
					DateFile.instance.ChangeTwoActorItem(deadActorId, actorId, deadItemId, 1, -1);
					this.AICantMove(actorId);
				}
			}
			else if (UnityEngine.Random.Range(0, 100) < 50)
			{
				// Otherwise the actor wanders half the time. randToPlace 100 in AIMoveToActor
				// always swaps the target for a random neighbour of its own place, and a move is
				// only queued if that cell differs from where it stands.
				this.AIMoveToActor(actorId, partId, placeId, partId, placeId, 100, 0, 0);
			}
			else
			{
				// A place in the main part that was already spoiled this pass is left alone;
				// returning here also ends the turn without pinning the actor.
				if (partId == DateFile.instance.mianPartId && this.needUpdatePlace.Contains(placeId))
				{
					return;
				}
				if (!DateFile.instance.PlaceIsBad(partId, placeId))
				{
					// Drains 50 from a random place resource slot 0..7.
					UIDate.instance.ChangePlaceResource(true, -50, partId, placeId, UnityEngine.Random.Range(0, 8), false);
					// Sum of the five base place values (map fields 1..5), raised to at least 1 so
					// the percentage below never divides by zero.
					int placeResourceMax = Mathf.Max(1, int.Parse(DateFile.instance.GetNewMapDate(partId, placeId, 1)) + int.Parse(DateFile.instance.GetNewMapDate(partId, placeId, 2)) + int.Parse(DateFile.instance.GetNewMapDate(partId, placeId, 3)) + int.Parse(DateFile.instance.GetNewMapDate(partId, placeId, 4)) + int.Parse(DateFile.instance.GetNewMapDate(partId, placeId, 5)));
					int[] placeResource = DateFile.instance.GetPlaceResource(partId, placeId);
					// Current place resources as a percentage of the base total. Example: base 500
					// and current 200 give 40%, so the place turns bad on a 60% roll (100 - 40);
					// above 50% it never does.
					int placeResourcePercent = (placeResource[0] + placeResource[1] + placeResource[2] + placeResource[3] + placeResource[4]) * 100 / placeResourceMax;
					if (placeResourcePercent <= 50 && UnityEngine.Random.Range(0, 100) < 100 - placeResourcePercent)
					{
						// SetPlaceBad's result decides whether the map needs redrawing. Only
						// places in the main part are recorded, and a non-empty needUpdatePlace
						// makes DoPeopleTrunChange call UpdateWorldMap at the end.
						if (DateFile.instance.SetPlaceBad(true, partId, placeId) && partId == DateFile.instance.mianPartId)
						{
							this.needUpdatePlace.Add(placeId);
						}
					}
					this.AICantMove(actorId);
				}
			}
			if (didEvil)
			{
				// A part is announced once. The first harmful act there adds the part to xxPartIds
				// and queues turn event 248 with part and place; later acts in the same part only
				// raise its danger.
				if (!DateFile.instance.xxPartIds.Contains(partId))
				{
					DateFile.instance.xxPartIds.Add(partId);
					this.aiTrunEvents.Add(new int[]
					{
						248,
						partId,
						placeId
					});
				}
				// Danger grows with 10 minus the absolute value of actor field 20. Example: field
				// 20 = -3 gives 7, so SetPartDangerValue receives 35.
				int dangerValue = 10 - Mathf.Abs(int.Parse(DateFile.instance.GetActorDate(actorId, 20, false)));
				DateFile.instance.SetPartDangerValue(worldId, partId, dangerValue * 5);
			}
			return;
		}

		// From here on is the behaviour of every actor whose field 6 is not 1. These values are
		// read once and are not refreshed as the turn's actions change them.
		int age = int.Parse(DateFile.instance.GetActorDate(actorId, 11, false));
		int actorGoodness = DateFile.instance.GetActorGoodness(actorId);
		// Resource kind used for robbery, gifts, shopping and work this turn. It is forced to 5 on
		// a 25% roll and otherwise uniform over 0..5, so kind 5 comes up 37.5% of the time
		// overall.
		int resourceTyp = (UnityEngine.Random.Range(0, 100) >= 25) ? UnityEngine.Random.Range(0, 6) : 5;
		int battleValue = int.Parse(DateFile.instance.GetActorDate(actorId, 993, false));
		bool isAdult = age > 14;
		// Membership in GetFamily skips home healing, gang grants, gang arts, adoption and sworn
		// bonds, and the whole work and travel section at the end of the method.
		bool isFamily = DateFile.instance.GetFamily(true, true).Contains(actorId);
		// Asking the main actor for items, arts or resources is only possible when the main actor
		// stands at this place.
		bool mianActorHere = this.baseActors.Contains(mianActorId);
		// Resource amounts are read once. Later checks (repair, gifting, shopping, work) compare
		// against these numbers even after spending earlier in the same turn.
		int[] resources = ActorMenu.instance.ActorResource(actorId);
		int gangId = int.Parse(DateFile.instance.GetActorDate(actorId, 19, false));
		int gangTyp = int.Parse(DateFile.instance.GetGangDate(gangId, 2));
		int actorGangLevel = int.Parse(DateFile.instance.GetActorDate(actorId, 20, false));
		int gangLevelAbs = Mathf.Abs(actorGangLevel);
		// gangValueId selects the preset gang row for this gang and level. Fields of that row such
		// as 712, 713, 751, 501, 502, 601, 711, 802, 803, 810 and 201 drive the gang-based
		// behaviour below.
		int gangValueId = DateFile.instance.GetGangValueId(gangId, actorGangLevel);
		int gangPartId = int.Parse(DateFile.instance.GetGangDate(gangId, 3));
		int gangPlaceId = int.Parse(DateFile.instance.GetGangDate(gangId, 4));
		int mood = int.Parse(DateFile.instance.GetActorDate(actorId, 4, false));
		// Base resource amount, used for the gift threshold, the money top-up and the work yield.
		int gangResourceBase = int.Parse(DateFile.instance.presetGangGroupDateValue[gangValueId][712]);
		List<int> enemyActors = new List<int>();
		// Actors in social lists 401 and 402 count as enemies.
		for (int i = 0; i < 2; i++)
		{
			if (DateFile.instance.HaveLifeDate(actorId, 401 + i))
			{
				List<int> enemySocial = new List<int>(DateFile.instance.GetActorSocial(actorId, 401 + i, false, false));
				for (int j = 0; j < enemySocial.Count; j++)
				{
					enemyActors.Add(enemySocial[j]);
				}
			}
		}
		List<int> otherActors = new List<int>();
		List<int> friendActors = new List<int>();
		List<int> hatedActors = new List<int>();
		List<int> strangerActors = new List<int>();
		// Sorts everyone else at this place. An actor in both socialActors and enemyActors lands
		// in both friendActors and hatedActors; strangerActors gets only those in neither. The
		// Contains checks keep an id from being added twice.
		for (int i = 0; i < this.baseActors.Count; i++)
		{
			int otherId = this.baseActors[i];
			if (otherId != actorId)
			{
				otherActors.Add(otherId);
				bool isSocial = false;
				bool isEnemy = false;
				if (!friendActors.Contains(otherId) && socialActors.Contains(otherId))
				{
					isSocial = true;
					friendActors.Add(otherId);
				}
				if (!hatedActors.Contains(otherId) && enemyActors.Contains(otherId))
				{
					isEnemy = true;
					hatedActors.Add(otherId);
				}
				if (!strangerActors.Contains(otherId) && !isSocial && !isEnemy)
				{
					strangerActors.Add(otherId);
				}
			}
		}
		// Drops items first if the actor carries more than its capacity: at most 10 items, all
		// from one value tier.
		this.AILoseItem(actorId, partId, placeId, 10);
		// Owned items by broad kind, storing each item's field 999 rather than its id. Items with
		// field 4 equal to 4 are split by field 1 (1 into key 1, 2 and 3 into key 2, 4 into key
		// 4); everything else goes to key 0. The gang equipment and supply grants compare against
		// these.
		Dictionary<int, List<int>> itemsByTyp = new Dictionary<int, List<int>>
		{
				{
					0,
					new List<int>()
				},
				{
					1,
					new List<int>()
				},
				{
					2,
					new List<int>()
				},
				{
					4,
					new List<int>()
				}
		};
		// Per-role lists of usable items, filled in the loop below. Each use removes the id, so a
		// later step cannot use the same item twice.
		List<int> gongFaBooks = new List<int>();
		List<int> moodItems = new List<int>();
		List<int> outerInjuryItems = new List<int>();
		List<int> poisonItems = new List<int>();
		List<int> innerInjuryItems = new List<int>();
		List<int> healthItems = new List<int>();
		List<int> mianQiItems = new List<int>();
		Dictionary<int, List<int>> antidoteItems = new Dictionary<int, List<int>>();
		List<int> repairItems = new List<int>();
		// Equipment slots 301..311 are checked for repair. An item qualifies when field 49 is
		// non-zero and its durability (901) is under 60% of its maximum (902); for example, a
		// maximum of 50 gives a limit of 30, so durability 29 qualifies.
		for (int i = 0; i < 11; i++)
		{
			int equipId = int.Parse(DateFile.instance.GetActorDate(actorId, 301 + i, false));
			if (equipId > 0 && int.Parse(DateFile.instance.GetItemDate(equipId, 49, true)) != 0 && int.Parse(DateFile.instance.GetItemDate(equipId, 901, true)) < int.Parse(DateFile.instance.GetItemDate(equipId, 902, true)) * 60 / 100)
			{
				repairItems.Add(equipId);
			}
		}
		for (int i = 0; i < itemIds.Count; i++)
		{
			int itemId = itemIds[i];
			if (itemId > 0)
			{
				if (int.Parse(DateFile.instance.GetItemDate(itemId, 49, true)) != 0 && int.Parse(DateFile.instance.GetItemDate(itemId, 901, true)) < int.Parse(DateFile.instance.GetItemDate(itemId, 902, true)) * 60 / 100)
				{
					repairItems.Add(itemId);
				}
				int itemTyp = int.Parse(DateFile.instance.GetItemDate(itemId, 4, true));
				if (itemTyp == 4)
				{
					switch (int.Parse(DateFile.instance.GetItemDate(itemId, 1, true)))
					{
					case 1:
						itemsByTyp[1].Add(int.Parse(DateFile.instance.GetItemDate(itemId, 999, true)));
						break;
					case 2:
						itemsByTyp[2].Add(int.Parse(DateFile.instance.GetItemDate(itemId, 999, true)));
						break;
					case 3:
						itemsByTyp[2].Add(int.Parse(DateFile.instance.GetItemDate(itemId, 999, true)));
						break;
					case 4:
						itemsByTyp[4].Add(int.Parse(DateFile.instance.GetItemDate(itemId, 999, true)));
						break;
					}
				}
				else
				{
					itemsByTyp[0].Add(int.Parse(DateFile.instance.GetItemDate(itemId, 999, true)));
				}
				// Only usable items (field 3 non-zero) are sorted by their kind in field 5.
				if (int.Parse(DateFile.instance.GetItemDate(itemId, 3, true)) != 0)
				{
					switch (int.Parse(DateFile.instance.GetItemDate(itemId, 5, true)))
					{
					case 21:
						// A kind-21 item with field 31 = 17 is a book for the art in field 32.
						// Field 33 is a '|' list of page flags, and each '1' counts as a page; for
						// example, '1|0|1|1' gives 3.
						if (int.Parse(DateFile.instance.GetItemDate(itemId, 31, true)) == 17)
						{
							int bookGongFaId = int.Parse(DateFile.instance.GetItemDate(itemId, 32, true));
							string[] bookPages = DateFile.instance.GetItemDate(itemId, 33, true).Split(new char[]
							{
								'|'
							});
							int pageCount = 0;
							for (int j = 0; j < bookPages.Length; j++)
							{
								if (int.Parse(bookPages[j]) == 1)
								{
									pageCount++;
								}
							}
							// The book is worth reading if the actor lacks the art, or if its
							// GetGongFaFLevel is below the page count.
							if (!gongFaBooks.Contains(itemId))
							{
								if (!DateFile.instance.actorGongFas[actorId].ContainsKey(bookGongFaId))
								{
									gongFaBooks.Add(itemId);
								}
								else if (DateFile.instance.GetGongFaFLevel(actorId, bookGongFaId, false) < pageCount)
								{
									gongFaBooks.Add(itemId);
								}
							}
						}
						break;
					case 34:
						moodItems.Add(itemId);
						break;
					case 35:
						// Kind 35 only counts as a mood item when gang field 7 is not 1; the same
						// gang flag excludes kind 35 from theft and shopping below.
						if (int.Parse(DateFile.instance.GetGangDate(gangId, 7)) != 1)
						{
							moodItems.Add(itemId);
						}
						break;
					case 30:
						poisonItems.Add(itemId);
						break;
					// One kind-31 item can fill several roles. A negative field 11 or 12, a
					// positive field 13, a negative field 39 and each negative field 61..66 each
					// add it to the matching list.
					case 31:
						if (int.Parse(DateFile.instance.GetItemDate(itemId, 11, true)) < 0)
						{
							outerInjuryItems.Add(itemId);
						}
						if (int.Parse(DateFile.instance.GetItemDate(itemId, 12, true)) < 0)
						{
							innerInjuryItems.Add(itemId);
						}
						if (int.Parse(DateFile.instance.GetItemDate(itemId, 13, true)) > 0)
						{
							healthItems.Add(itemId);
						}
						if (int.Parse(DateFile.instance.GetItemDate(itemId, 39, true)) < 0)
						{
							mianQiItems.Add(itemId);
						}
						// Antidote lists are keyed 0..5, the poison index j of field 61 + j.
						for (int j = 0; j < 6; j++)
						{
							if (int.Parse(DateFile.instance.GetItemDate(itemId, 61 + j, true)) < 0)
							{
								if (antidoteItems.ContainsKey(j))
								{
									antidoteItems[j].Add(itemId);
								}
								else
								{
									antidoteItems.Add(j, new List<int>
									{
										itemId
									});
								}
							}
						}
						break;
					}
				}
			}
		}
		// canGetHurt blocks the random accident later in the turn. It is cleared by the forced
		// harm here and by healing at the gang's home place.
		bool canGetHurt = true;
		// When xxComeTyp is positive and the actor stands at xxEnemyAtPlace, it takes one of three
		// hits, plus mood -3. The hit is an injury of type 0 or 10 at damage level 3 and power
		// 300, or 300..600 of a random poison.
		if (DateFile.instance.xxComeTyp > 0 && partId == DateFile.instance.xxEnemyAtPlace[0] && placeId == DateFile.instance.xxEnemyAtPlace[1])
		{
			canGetHurt = false;
			switch (UnityEngine.Random.Range(0, 3))
			{
			case 0:
				this.MakeAIInjury(actorId, 0, 3, 300);
				break;
			case 1:
				this.MakeAIInjury(actorId, 10, 3, 300);
				break;
			case 2:
				ActorMenu.instance.ChangePoison(actorId, UnityEngine.Random.Range(0, 6), UnityEngine.Random.Range(300, 601));
				break;
			}
			this.AiMoodChange(actorId, -3);
		}
		// Non-family members of gangs other than 16 who stand at their gang's home (gang fields 3
		// and 4) are healed at power 100 and skip the accident roll.
		if (gangId != 16 && !isFamily && partId == gangPartId && placeId == gangPlaceId)
		{
			canGetHurt = false;
			this.AIHealing(actorId, 100, true, true, true);
		}
		// canAct turns false once the actor uses an item on itself, heals someone, coats a weapon
		// or reads a book, which skips the later item-using blocks. Asking the main actor does not
		// clear it.
		bool canAct = true;
		// All item use, friend healing, poisoning, book reading and most requests to the main
		// actor sit inside this block, so an actor with no items at all does none of them.
		if (itemIds.Count > 0)
		{
			// Skill rolls scale a field above 30 by 1.5. Field 509 = 70 gives healSkill 60, and a
			// field of 30 or less gives 0 or a negative value.
			int poisonSkill = (int.Parse(DateFile.instance.GetActorDate(actorId, 510, true)) - 30) * 150 / 100;
			int healSkill = (int.Parse(DateFile.instance.GetActorDate(actorId, 509, true)) - 30) * 150 / 100;
			// At mood 40 or below the actor uses 1-3 of a random mood item. With none, it may ask
			// the main actor instead, on a roll under goodness column 23.
			if (mood <= 40)
			{
				if (moodItems.Count > 0)
				{
					DateFile.instance.AIUseItem(true, actorId, actorId, moodItems[UnityEngine.Random.Range(0, moodItems.Count)], 0, true, true, UnityEngine.Random.Range(1, 4));
				}
				else if (UnityEngine.Random.Range(0, 100) < int.Parse(DateFile.instance.goodnessDate[actorGoodness][23]) && mianActorHere)
				{
					List<int> askMoodItems = new List<int>();
					// mianActorItem is built once per pass by GetMianActorItem, so every actor
					// asks from the same snapshot of the player's items; keys 34, 35 and 37 hold
					// mood items.
					if (mianActorItem[34].Count > 0)
					{
						for (int i = 0; i < mianActorItem[34].Count; i++)
						{
							askMoodItems.Add(mianActorItem[34][i]);
						}
					}
					if (int.Parse(DateFile.instance.GetGangDate(gangId, 7)) != 1)
					{
						if (mianActorItem[35].Count > 0)
						{
							for (int i = 0; i < mianActorItem[35].Count; i++)
							{
								askMoodItems.Add(mianActorItem[35][i]);
							}
						}
					}
					if (int.Parse(DateFile.instance.GetGangDate(gangId, 15)) != 1)
					{
						if (mianActorItem[37].Count > 0)
						{
							for (int i = 0; i < mianActorItem[37].Count; i++)
							{
								askMoodItems.Add(mianActorItem[37][i]);
							}
						}
					}
					if (askMoodItems.Count > 0)
					{
						// Player-event arrays start with 0 and the asking actor. AISetEvent keys
						// them by element 1, and DoPeopleTrunChange later offers at most one event
						// of type 1 across all actors.
						this.AISetEvent(1, new int[]
						{
							0,
							actorId,
							207,
							actorId,
							askMoodItems[UnityEngine.Random.Range(0, askMoodItems.Count)]
						});
						this.AICantMove(actorId);
					}
				}
			}
			// Health below 80% of maximum triggers a health item or a request. Example: maximum
			// 200 gives a limit of 160, so health 150 qualifies.
			if (ActorMenu.instance.Health(actorId) < ActorMenu.instance.MaxHealth(actorId) * 80 / 100)
			{
				if (healthItems.Count > 0)
				{
					int healthItemId = healthItems[UnityEngine.Random.Range(0, healthItems.Count)];
					// The item leaves the local list, so the friend-healing step below cannot pick
					// the same id.
					healthItems.Remove(healthItemId);
					DateFile.instance.AIUseItem(true, actorId, actorId, healthItemId, 0, true, true, 1);
					canAct = false;
				}
				else if (UnityEngine.Random.Range(0, 100) < int.Parse(DateFile.instance.goodnessDate[actorGoodness][23]) && mianActorHere)
				{
					List<int> askHealthItems = new List<int>();
					if (mianActorItem[13].Count > 0)
					{
						for (int i = 0; i < mianActorItem[13].Count; i++)
						{
							askHealthItems.Add(mianActorItem[13][i]);
						}
					}
					if (askHealthItems.Count > 0)
					{
						this.AISetEvent(10, new int[]
						{
							0,
							actorId,
							208,
							actorId,
							askHealthItems[UnityEngine.Random.Range(0, askHealthItems.Count)]
						});
						this.AICantMove(actorId);
					}
				}
			}
			// A main-qi value of 2000 or more (GetActorMianQi) makes the actor use a random
			// main-qi item on itself.
			if (canAct && mianQiItems.Count > 0 && DateFile.instance.GetActorMianQi(actorId) >= 2000)
			{
				if (mianQiItems.Count > 0)
				{
					int mianQiItemId = mianQiItems[UnityEngine.Random.Range(0, mianQiItems.Count)];
					mianQiItems.Remove(mianQiItemId);
					DateFile.instance.AIUseItem(true, actorId, actorId, mianQiItemId, 0, true, true, 1);
					canAct = false;
				}
				else if (UnityEngine.Random.Range(0, 100) < int.Parse(DateFile.instance.goodnessDate[actorGoodness][23]) && mianActorHere)
				{
					List<int> askMianQiItems = new List<int>();
					if (mianActorItem[39].Count > 0)
					{
						for (int i = 0; i < mianActorItem[39].Count; i++)
						{
							askMianQiItems.Add(mianActorItem[39][i]);
						}
					}
					if (askMianQiItems.Count > 0)
					{
						this.AISetEvent(11, new int[]
						{
							0,
							actorId,
							230,
							actorId,
							askMianQiItems[UnityEngine.Random.Range(0, askMianQiItems.Count)]
						});
						this.AICantMove(actorId);
					}
				}
			}
			// Injuries come from actorInjuryDate. A positive injuryDate column 1 marks an
			// outer-type injury and a positive column 2 an inner-type one; one injury can be both.
			if (canAct && DateFile.instance.actorInjuryDate[actorId].Count > 0)
			{
				List<int> outerInjuries = new List<int>();
				List<int> innerInjuries = new List<int>();
				List<int> injuryIds = new List<int>(DateFile.instance.actorInjuryDate[actorId].Keys);
				for (int i = 0; i < injuryIds.Count; i++)
				{
					int injuryId = injuryIds[i];
					if (int.Parse(DateFile.instance.injuryDate[injuryId][1]) > 0)
					{
						outerInjuries.Add(injuryId);
					}
					if (int.Parse(DateFile.instance.injuryDate[injuryId][2]) > 0)
					{
						innerInjuries.Add(injuryId);
					}
				}
				// Outer and inner injuries are handled independently, so the actor can use two
				// items this turn. Each item is applied to one randomly chosen injury of its kind.
				if (outerInjuries.Count > 0)
				{
					if (outerInjuryItems.Count > 0)
					{
						int outerInjuryId = outerInjuries[UnityEngine.Random.Range(0, outerInjuries.Count)];
						int outerItemId = outerInjuryItems[UnityEngine.Random.Range(0, outerInjuryItems.Count)];
						outerInjuryItems.Remove(outerItemId);
						DateFile.instance.AIUseItem(true, actorId, actorId, outerItemId, outerInjuryId, true, true, 1);
						canAct = false;
					}
					else if (UnityEngine.Random.Range(0, 100) < int.Parse(DateFile.instance.goodnessDate[actorGoodness][23]) && mianActorHere)
					{
						List<int> askOuterItems = new List<int>();
						if (mianActorItem[11].Count > 0)
						{
							for (int i = 0; i < mianActorItem[11].Count; i++)
							{
								askOuterItems.Add(mianActorItem[11][i]);
							}
						}
						if (askOuterItems.Count > 0)
						{
							this.AISetEvent(2, new int[]
							{
								0,
								actorId,
								218,
								actorId,
								askOuterItems[UnityEngine.Random.Range(0, askOuterItems.Count)]
							});
							this.AICantMove(actorId);
						}
					}
				}
				if (innerInjuries.Count > 0)
				{
					if (innerInjuryItems.Count > 0)
					{
						int innerInjuryId = innerInjuries[UnityEngine.Random.Range(0, innerInjuries.Count)];
						int innerItemId = innerInjuryItems[UnityEngine.Random.Range(0, innerInjuryItems.Count)];
						innerInjuryItems.Remove(innerItemId);
						DateFile.instance.AIUseItem(true, actorId, actorId, innerItemId, innerInjuryId, true, true, 1);
						canAct = false;
					}
					else if (UnityEngine.Random.Range(0, 100) < int.Parse(DateFile.instance.goodnessDate[actorGoodness][23]) && mianActorHere)
					{
						List<int> askInnerItems = new List<int>();
						if (mianActorItem[12].Count > 0)
						{
							for (int i = 0; i < mianActorItem[12].Count; i++)
							{
								askInnerItems.Add(mianActorItem[12][i]);
							}
						}
						if (askInnerItems.Count > 0)
						{
							this.AISetEvent(2, new int[]
							{
								0,
								actorId,
								219,
								actorId,
								askInnerItems[UnityEngine.Random.Range(0, askInnerItems.Count)]
							});
							this.AICantMove(actorId);
						}
					}
				}
			}
			if (canAct)
			{
				// Each of the six poison values is checked against half its maximum. canAct is not
				// re-tested inside the loop, so several antidotes can be used in one turn.
				for (int poisonTyp = 0; poisonTyp < 6; poisonTyp++)
				{
					if (ActorMenu.instance.Poison(actorId, poisonTyp, true) >= ActorMenu.instance.MaxPoison(actorId, poisonTyp) * 50 / 100)
					{
						if (antidoteItems.ContainsKey(poisonTyp) && antidoteItems[poisonTyp].Count > 0)
						{
							int antidoteId = antidoteItems[poisonTyp][UnityEngine.Random.Range(0, antidoteItems[poisonTyp].Count)];
							antidoteItems[poisonTyp].Remove(antidoteId);
							DateFile.instance.AIUseItem(true, actorId, actorId, antidoteId, 0, true, true, 1);
							canAct = false;
						}
						else if (UnityEngine.Random.Range(0, 100) < int.Parse(DateFile.instance.goodnessDate[actorGoodness][23]) && mianActorHere)
						{
							List<int> askAntidotes = new List<int>();
							if (mianActorItem[61 + poisonTyp].Count > 0)
							{
								for (int j = 0; j < mianActorItem[61 + poisonTyp].Count; j++)
								{
									askAntidotes.Add(mianActorItem[61 + poisonTyp][j]);
								}
							}
							if (askAntidotes.Count > 0)
							{
								this.AISetEvent(3, new int[]
								{
									0,
									actorId,
									220,
									actorId,
									askAntidotes[UnityEngine.Random.Range(0, askAntidotes.Count)]
								});
								this.AICantMove(actorId);
							}
						}
					}
				}
			}
			// Healing a friend needs canAct still true, at least one friend here, and a roll under
			// goodness column 11.
			if (canAct && friendActors.Count > 0 && UnityEngine.Random.Range(0, 100) < int.Parse(DateFile.instance.goodnessDate[actorGoodness][11]))
			{
				// needHealingActor is a shared field rebuilt here each time; AddActorToNeedHealing
				// fills it as healing type, then patient, then injury id.
				this.needHealingActor = new Dictionary<int, Dictionary<int, int>>();
				for (int i = 0; i < friendActors.Count; i++)
				{
					int patientId = friendActors[i];
					// A friend is only listed for a need the actor can cover, so every healing
					// type found below has at least one item left to use.
					if (healthItems.Count > 0 && ActorMenu.instance.Health(patientId) < ActorMenu.instance.MaxHealth(patientId) * 80 / 100)
					{
						this.AddActorToNeedHealing(patientId, 13, 0);
					}
					if (DateFile.instance.actorInjuryDate[patientId].Count > 0)
					{
						List<int> patientOuter = new List<int>();
						List<int> patientInner = new List<int>();
						List<int> patientInjuries = new List<int>(DateFile.instance.actorInjuryDate[patientId].Keys);
						for (int j = 0; j < patientInjuries.Count; j++)
						{
							int patientInjuryId = patientInjuries[j];
							if (int.Parse(DateFile.instance.injuryDate[patientInjuryId][1]) > 0)
							{
								patientOuter.Add(patientInjuryId);
							}
							if (int.Parse(DateFile.instance.injuryDate[patientInjuryId][2]) > 0)
							{
								patientInner.Add(patientInjuryId);
							}
						}
						if (outerInjuryItems.Count > 0 && patientOuter.Count > 0)
						{
							this.AddActorToNeedHealing(patientId, 11, patientOuter[UnityEngine.Random.Range(0, patientOuter.Count)]);
						}
						if (innerInjuryItems.Count > 0 && patientInner.Count > 0)
						{
							this.AddActorToNeedHealing(patientId, 12, patientInner[UnityEngine.Random.Range(0, patientInner.Count)]);
						}
					}
					if (mianQiItems.Count > 0 && DateFile.instance.GetActorMianQi(patientId) >= 2000)
					{
						this.AddActorToNeedHealing(patientId, 39, 0);
					}
					for (int k = 0; k < 6; k++)
					{
						if (antidoteItems.ContainsKey(k) && antidoteItems[k].Count > 0 && ActorMenu.instance.Poison(patientId, k, true) >= ActorMenu.instance.MaxPoison(patientId, k) * 50 / 100)
						{
							this.AddActorToNeedHealing(patientId, k, 0);
						}
					}
				}
				// One healing type is chosen at random, then one patient under it, so types with
				// many patients are not picked more often.
				if (this.needHealingActor.Count > 0)
				{
					List<int> healingTyps = new List<int>(this.needHealingActor.Keys);
					int healingTyp = healingTyps[UnityEngine.Random.Range(0, healingTyps.Count)];
					List<int> patients = new List<int>(this.needHealingActor[healingTyp].Keys);
					int healTargetId = patients[UnityEngine.Random.Range(0, patients.Count)];
					int healInjuryId = this.needHealingActor[healingTyp][healTargetId];
					int healItemId = 0;
					int eventId = 217;
					int massageTyp = 5;
					bool healed = true;
					// Keys 11, 12, 13 and 39 match the item roles. Any other key is a poison index
					// 0..5, which uses poisonSkill and event 218. Main-qi care changes the event
					// to 242 and the message to 108.
					switch (healingTyp)
					{
					case 11:
						// Success chance is healSkill plus actorResources[0]. The item is taken
						// off the local list even when the roll fails.
						healed = (UnityEngine.Random.Range(0, 100) < healSkill + actorResources[0]);
						healItemId = outerInjuryItems[UnityEngine.Random.Range(0, outerInjuryItems.Count)];
						outerInjuryItems.Remove(healItemId);
						break;
					case 12:
						healed = (UnityEngine.Random.Range(0, 100) < healSkill + actorResources[0]);
						healItemId = innerInjuryItems[UnityEngine.Random.Range(0, innerInjuryItems.Count)];
						innerInjuryItems.Remove(healItemId);
						break;
					case 13:
						healed = (UnityEngine.Random.Range(0, 100) < healSkill + actorResources[0]);
						healItemId = healthItems[UnityEngine.Random.Range(0, healthItems.Count)];
						healthItems.Remove(healItemId);
						break;
					case 39:
						healed = (UnityEngine.Random.Range(0, 100) < healSkill + actorResources[0]);
						eventId = 242;
						massageTyp = 108;
						healItemId = mianQiItems[UnityEngine.Random.Range(0, mianQiItems.Count)];
						mianQiItems.Remove(healItemId);
						break;
					default:
						healed = (UnityEngine.Random.Range(0, 100) < poisonSkill + actorResources[0]);
						eventId = 218;
						healItemId = antidoteItems[healingTyp][UnityEngine.Random.Range(0, antidoteItems[healingTyp].Count)];
						antidoteItems[healingTyp].Remove(healItemId);
						break;
					}
					// Only success uses the item, sets canAct false and pins both actors. A
					// failure leaves canAct true, so the later blocks can still run.
					if (healed)
					{
						if (healTargetId == mianActorId)
						{
							this.aiTrunEvents.Add(new int[]
							{
								eventId,
								partId,
								placeId,
								actorId,
								int.Parse(DateFile.instance.GetItemDate(healItemId, 999, true))
							});
						}
						// The healer's mood changes by goodness column 101 of its own goodness;
						// the patient gains the item's field 103.
						this.AiMoodChange(actorId, int.Parse(DateFile.instance.goodnessDate[DateFile.instance.GetActorGoodness(actorId)][101]));
						this.AiMoodChange(healTargetId, int.Parse(DateFile.instance.GetItemDate(healItemId, 103, true)));
						this.AiFameChange(actorId, 15, 1, healTargetId);
						this.AISetMassage(massageTyp, actorId, partId, placeId, new int[]
						{
							int.Parse(DateFile.instance.GetItemDate(healItemId, 999, true)),
							0
						}, healTargetId, true);
						DateFile.instance.AIUseItem(true, actorId, healTargetId, healItemId, healInjuryId, true, true, 1);
						canAct = false;
						this.AICantMove(actorId);
						this.AICantMove(healTargetId);
					}
				}
			}
			// Poisoning requires gang field 1 non-zero and a roll under goodness column 22.
			// Without poison, the actor may ask the main actor for some instead.
			if (canAct && int.Parse(DateFile.instance.GetGangDate(gangId, 1)) != 0 && UnityEngine.Random.Range(0, 100) < int.Parse(DateFile.instance.goodnessDate[actorGoodness][22]))
			{
				if (poisonItems.Count > 0)
				{
					bool noPoisoned = true;
					int poisonId = poisonItems[UnityEngine.Random.Range(0, poisonItems.Count)];
					// Two rolls apply. poisonSkill plus actorResources[1] decides whether to act
					// at all, then poisonSkill alone decides success against a random hated actor.
					if (UnityEngine.Random.Range(0, 100) < poisonSkill + actorResources[1])
					{
						if (hatedActors.Count > 0)
						{
							int poisonTargetId = hatedActors[UnityEngine.Random.Range(0, hatedActors.Count)];
							if (UnityEngine.Random.Range(0, 100) < poisonSkill)
							{
								if (poisonTargetId == mianActorId)
								{
									this.aiTrunEvents.Add(new int[]
									{
										219,
										partId,
										placeId,
										actorId,
										int.Parse(DateFile.instance.GetItemDate(poisonId, 999, true))
									});
								}
								this.AiMoodChange(poisonTargetId, -int.Parse(DateFile.instance.GetItemDate(poisonId, 103, true)));
								this.AISetMassage(6, actorId, partId, placeId, new int[]
								{
									int.Parse(DateFile.instance.GetItemDate(poisonId, 999, true)),
									0
								}, poisonTargetId, true);
								DateFile.instance.AIUseItem(false, actorId, poisonTargetId, poisonId, 0, true, true, 1);
								noPoisoned = false;
							}
							else
							{
								if (poisonTargetId == mianActorId)
								{
									this.aiTrunEvents.Add(new int[]
									{
										220,
										partId,
										placeId,
										actorId
									});
								}
								this.AiMoodChange(poisonTargetId, -int.Parse(DateFile.instance.GetItemDate(poisonId, 103, true)) / 2);
								this.AISetMassage(7, actorId, partId, placeId, new int[]
								{
									int.Parse(DateFile.instance.GetItemDate(poisonId, 999, true)),
									0
								}, poisonTargetId, true);
								this.AiFameChange(actorId, 105, 1, 0);
							}
							this.AiMoodChange(actorId, int.Parse(DateFile.instance.goodnessDate[DateFile.instance.GetActorGoodness(actorId)][102]));
							canAct = false;
							this.AICantMove(actorId);
							this.AICantMove(poisonTargetId);
						}
						// noPoisoned becomes false only after a successful poisoning. A failed
						// attempt, or having no hated actor, leads to coating a weapon with the
						// same poison.
						if (noPoisoned)
						{
							List<int> weapons = new List<int>();
							// Candidate weapons are slots 301..303 holding an item with field 53
							// non-zero.
							for (int i = 0; i < 3; i++)
							{
								int weaponItemId = int.Parse(DateFile.instance.GetActorDate(actorId, 301 + i, false));
								if (weaponItemId > 0 && int.Parse(DateFile.instance.GetItemDate(weaponItemId, 53, true)) != 0)
								{
									weapons.Add(weaponItemId);
								}
							}
							// If there is no such weapon, or on a 50% roll, slots 304, 306 and 307
							// are added as candidates; j = 1 (slot 305) is skipped.
							if (weapons.Count <= 0 || UnityEngine.Random.Range(0, 100) < 50)
							{
								for (int j = 0; j < 4; j++)
								{
									if (j != 1)
									{
										int equipItemId = int.Parse(DateFile.instance.GetActorDate(actorId, 304 + j, false));
										if (equipItemId > 0 && int.Parse(DateFile.instance.GetItemDate(equipItemId, 53, true)) != 0)
										{
											weapons.Add(equipItemId);
										}
									}
								}
							}
							if (weapons.Count > 0)
							{
								bool coated = false;
								int coatItemId = weapons[UnityEngine.Random.Range(0, weapons.Count)];
								// Each poison field 71..76 is compared raw but written as ten
								// times the poison's value. Example: a weapon at 0 and a poison of
								// 40 store 400; the next coat with 40 no longer beats 400, so the
								// same poison does not coat twice.
								for (int k = 0; k < 6; k++)
								{
									int poisonKey = 71 + k;
									int oldPoison = int.Parse(DateFile.instance.GetItemDate(coatItemId, poisonKey, true));
									int newPoison = int.Parse(DateFile.instance.GetItemDate(poisonId, poisonKey, true));
									if (newPoison > oldPoison)
									{
										coated = true;
										DateFile.instance.ChangItemDate(coatItemId, poisonKey, newPoison * 10, true);
									}
								}
								if (coated)
								{
									// One durability point of the poison item is spent only if at
									// least one field was raised.
									DateFile.instance.ChangeItemHp(actorId, poisonId, -1, 0, true);
									canAct = false;
								}
							}
						}
					}
				}
				else if (UnityEngine.Random.Range(0, 100) < int.Parse(DateFile.instance.goodnessDate[actorGoodness][23]) && mianActorHere)
				{
					List<int> askPoisons = new List<int>();
					if (mianActorItem[30].Count > 0)
					{
						for (int i = 0; i < mianActorItem[30].Count; i++)
						{
							askPoisons.Add(mianActorItem[30][i]);
						}
					}
					if (askPoisons.Count > 0)
					{
						this.AISetEvent(4, new int[]
						{
							0,
							actorId,
							221,
							actorId,
							askPoisons[UnityEngine.Random.Range(0, askPoisons.Count)]
						});
						this.AICantMove(actorId);
					}
				}
			}
			// Reads one random worthwhile book; the id check skips a zero entry.
			if (canAct && gongFaBooks.Count > 0)
			{
				int readBookId = gongFaBooks[UnityEngine.Random.Range(0, gongFaBooks.Count)];
				if (readBookId > 0)
				{
					int readGongFaId = int.Parse(DateFile.instance.GetItemDate(readBookId, 32, true));
					// Success chance is 50 minus five times book field 8, plus actorResources[1].
					// Field 8 = 4 gives 30 before the bonus.
					if (UnityEngine.Random.Range(0, 100) < 50 - int.Parse(DateFile.instance.GetItemDate(readBookId, 8, true)) * 5 + actorResources[1])
					{
						int bookTyp = int.Parse(DateFile.instance.GetItemDate(readBookId, 35, true));
						// Book field 35 equal to 1 adds main-qi value of 100 times the art's
						// gongFaDate column 2; the same field 35 value is passed to
						// ChangeActorGongFa below.
						if (bookTyp == 1)
						{
							ActorMenu.instance.ChangeMianQi(actorId, 100 * int.Parse(DateFile.instance.gongFaDate[readGongFaId][2]), 5);
						}
						if (!DateFile.instance.actorGongFas[actorId].ContainsKey(readGongFaId))
						{
							this.AiMoodChange(actorId, int.Parse(DateFile.instance.GetItemDate(readBookId, 103, true)));
							this.AISetMassage(85, actorId, partId, placeId, new int[]
							{
								int.Parse(DateFile.instance.GetItemDate(readBookId, 999, true))
							}, -1, true);
						}
						// A book at durability 1 or less is removed with message 22; otherwise it
						// loses one durability point. Success and failure both wear the book.
						if (int.Parse(DateFile.instance.GetItemDate(readBookId, 901, true)) <= 1)
						{
							gongFaBooks.Remove(readBookId);
							this.AISetMassage(22, actorId, partId, placeId, new int[]
							{
								int.Parse(DateFile.instance.GetItemDate(readBookId, 999, true))
							}, -1, true);
							DateFile.instance.LoseItem(actorId, readBookId, 1, true, true);
						}
						else
						{
							DateFile.instance.ChangeItemHp(actorId, readBookId, -1, 0, true);
						}
						DateFile.instance.ChangeActorGongFa(actorId, readGongFaId, 0, 1, bookTyp, true);
					}
					else
					{
						if (!DateFile.instance.actorGongFas[actorId].ContainsKey(readGongFaId))
						{
							this.AiMoodChange(actorId, -1);
							this.AISetMassage(86, actorId, partId, placeId, new int[]
							{
								int.Parse(DateFile.instance.GetItemDate(readBookId, 999, true))
							}, -1, true);
						}
						if (int.Parse(DateFile.instance.GetItemDate(readBookId, 901, true)) <= 1)
						{
							gongFaBooks.Remove(readBookId);
							this.AiMoodChange(actorId, -int.Parse(DateFile.instance.GetItemDate(readBookId, 103, true)));
							this.AISetMassage(22, actorId, partId, placeId, new int[]
							{
								int.Parse(DateFile.instance.GetItemDate(readBookId, 999, true))
							}, -1, true);
							DateFile.instance.LoseItem(actorId, readBookId, 1, true, true);
						}
						else
						{
							DateFile.instance.ChangeItemHp(actorId, readBookId, -1, 0, true);
						}
					}
					canAct = false;
				}
			}
		}
		// This request sits outside the item block, so even an actor with no items may ask the
		// main actor for a book, limited to books teaching arts it does not know.
		if (canAct && UnityEngine.Random.Range(0, 100) < int.Parse(DateFile.instance.goodnessDate[actorGoodness][23]) && mianActorHere)
		{
			List<int> askBooks = new List<int>();
			if (mianActorItem[17].Count > 0)
			{
				for (int i = 0; i < mianActorItem[17].Count; i++)
				{
					int askBookId = mianActorItem[17][i];
					if (!DateFile.instance.actorGongFas[actorId].ContainsKey(int.Parse(DateFile.instance.GetItemDate(askBookId, 32, true))))
					{
						askBooks.Add(askBookId);
					}
				}
			}
			if (askBooks.Count > 0)
			{
				this.AISetEvent(5, new int[]
				{
					0,
					actorId,
					222,
					actorId,
					askBooks[UnityEngine.Random.Range(0, askBooks.Count)]
				});
				this.AICantMove(actorId);
			}
		}
		// Random accident chance is 10 minus actorResources[4] / 3. A bonus of 12 gives 6%, and 30
		// or more rules it out.
		if (canGetHurt && UnityEngine.Random.Range(0, 100) < 10 - actorResources[4] / 3)
		{
			// A main-qi gain on 15%; otherwise an outer injury (type 0), an inner injury (type 10)
			// or poison, each equally likely.
			int accidentTyp = (UnityEngine.Random.Range(0, 100) < 15) ? 3 : UnityEngine.Random.Range(0, 3);
			switch (accidentTyp)
			{
			case 0:
				this.MakeAIInjury(actorId, 0, -1, 100);
				this.AiMoodChange(actorId, -1);
				this.AISetMassage(18, actorId, partId, placeId, null, -1, true);
				break;
			case 1:
				this.MakeAIInjury(actorId, 10, -1, 100);
				this.AiMoodChange(actorId, -1);
				this.AISetMassage(19, actorId, partId, placeId, null, -1, true);
				break;
			case 2:
			{
				int randPoisonTyp = UnityEngine.Random.Range(0, 6);
				int poisonValue;
				// Poison amount tiers: 10% get 150-300, 20% of the rest (18% overall) get 100-200,
				// and the remainder get 50-100.
				if (UnityEngine.Random.Range(0, 100) < 10)
				{
					poisonValue = UnityEngine.Random.Range(150, 301);
				}
				else if (UnityEngine.Random.Range(0, 100) < 20)
				{
					poisonValue = UnityEngine.Random.Range(100, 201);
				}
				else
				{
					poisonValue = UnityEngine.Random.Range(50, 101);
				}
				ActorMenu.instance.ChangePoison(actorId, randPoisonTyp, poisonValue);
				this.AiMoodChange(actorId, -1);
				this.AISetMassage(20, actorId, partId, placeId, null, -1, true);
				break;
			}
			case 3:
				ActorMenu.instance.ChangeMianQi(actorId, UnityEngine.Random.Range(100, 201), 5);
				this.AiMoodChange(actorId, -1);
				this.AISetMassage(111, actorId, partId, placeId, null, -1, true);
				break;
			}
		}
		// Repairs one random worn item if the actor holds the material (resource field 44, amount
		// field 45) and the money (resource 5, amount field 46). ChangeItemHp then adds the item's
		// full maximum durability.
		if (repairItems.Count > 0)
		{
			int repairItemId = repairItems[UnityEngine.Random.Range(0, repairItems.Count)];
			int repairResourceTyp = int.Parse(DateFile.instance.GetItemDate(repairItemId, 44, true));
			int repairCost = int.Parse(DateFile.instance.GetItemDate(repairItemId, 45, true));
			if (resources[repairResourceTyp] >= repairCost)
			{
				int repairMoney = int.Parse(DateFile.instance.GetItemDate(repairItemId, 46, true));
				if (resources[5] >= repairMoney)
				{
					UIDate.instance.ChangeResource(actorId, repairResourceTyp, -repairCost, true);
					UIDate.instance.ChangeResource(actorId, 5, -repairMoney, true);
					DateFile.instance.ChangeItemHp(actorId, repairItemId, int.Parse(DateFile.instance.GetItemDate(repairItemId, 902, true)), 0, true);
				}
			}
		}
		// The signature item, equipment and weapon grants below set needGangItem false, which also
		// skips the whole hatred, looting, gifting, losing and shopping chain after this block.
		// The supply grant leaves it true.
		bool needGangItem = true;
		if (!isFamily)
		{
			// Gang row field 751 is a signature item. It is given whenever the actor neither owns
			// it (checked by field 999 under key 4) nor wears it in slot 305.
			int gangItemId = int.Parse(DateFile.instance.presetGangGroupDateValue[gangValueId][751]);
			if (gangItemId > 0 && !itemsByTyp[4].Contains(gangItemId) && int.Parse(DateFile.instance.GetItemDate(int.Parse(DateFile.instance.GetActorDate(actorId, 305, false)), 999, true)) != gangItemId)
			{
				DateFile.instance.GetItem(actorId, gangItemId, 1, true, -1, 0);
				needGangItem = false;
			}
			// For gang type 1, the equipment set from gangEquipDate (row chosen by gang field 501)
			// is compared slot by slot with what the actor wears or carries.
			if (needGangItem && gangTyp == 1)
			{
				List<int> gangEquips = new List<int>();
				List<int> equipSlots = new List<int>(DateFile.instance.gangEquipDate[int.Parse(DateFile.instance.presetGangGroupDateValue[gangValueId][501])].Keys);
				for (int i = 0; i < 7; i++)
				{
					int slot = equipSlots[i];
					int equipId = int.Parse(DateFile.instance.gangEquipDate[int.Parse(DateFile.instance.presetGangGroupDateValue[gangValueId][501])][slot]);
					if (equipId > 0)
					{
						bool needEquip = true;
						int equippedItemId = int.Parse(DateFile.instance.GetActorDate(actorId, slot, false));
						// Items of one line differ only by level, so id minus (field 8 - 1) gives
						// the base id. Example: 1005 at level 5 maps to 1001, matching a set entry
						// of 1001.
						if (equippedItemId > 0 && int.Parse(DateFile.instance.GetItemDate(equippedItemId, 999, true)) - (int.Parse(DateFile.instance.GetItemDate(equippedItemId, 8, true)) - 1) == equipId)
						{
							needEquip = false;
						}
						if (needEquip)
						{
							for (int j = 0; j < itemsByTyp[2].Count; j++)
							{
								int ownedItemId = itemsByTyp[2][j];
								if (ownedItemId > 0 && ownedItemId - (int.Parse(DateFile.instance.GetItemDate(ownedItemId, 8, true)) - 1) == equipId)
								{
									needEquip = false;
									break;
								}
							}
						}
						if (needEquip)
						{
							gangEquips.Add(equipId);
						}
					}
				}
				// Chance is 10% per missing piece, so three missing pieces give 30%. The granted
				// item's level offset is GetItemRandLevel for the actor's gang level, clamped to
				// 0..8.
				if (UnityEngine.Random.Range(0, 100) < gangEquips.Count * 10)
				{
					DateFile.instance.GetItem(actorId, gangEquips[UnityEngine.Random.Range(0, gangEquips.Count)] + Mathf.Clamp(DateFile.instance.GetItemRandLevel(actorGangLevel), 0, 8), 1, true, -1, 0);
					needGangItem = false;
				}
			}
			if (needGangItem)
			{
				// Otherwise the actor wants the weapons for the arts in the first nine entries of
				// GetActorEquipGongFa list 1, each found through gongFaDate column 101.
				List<int> weaponIds = new List<int>();
				Dictionary<int, int[]> actorEquipGongFa = DateFile.instance.GetActorEquipGongFa(actorId);
				for (int i = 0; i < 9; i++)
				{
					int gongFaId = actorEquipGongFa[1][i];
					if (gongFaId > 0)
					{
						weaponIds.Add(int.Parse(DateFile.instance.gongFaDate[gongFaId][101]));
					}
				}
				if (weaponIds.Count > 0)
				{
					List<int> needWeapons = new List<int>();
					for (int j = 0; j < weaponIds.Count; j++)
					{
						int weaponId = weaponIds[j];
						if (weaponId > 0)
						{
							bool needWeapon = true;
							int weapon1 = int.Parse(DateFile.instance.GetActorDate(actorId, 301, false));
							int weapon2 = int.Parse(DateFile.instance.GetActorDate(actorId, 302, false));
							int weapon3 = int.Parse(DateFile.instance.GetActorDate(actorId, 303, false));
							if ((weapon1 > 0 && int.Parse(DateFile.instance.GetItemDate(weapon1, 999, true)) - (int.Parse(DateFile.instance.GetItemDate(weapon1, 8, true)) - 1) == weaponId) || (weapon2 > 0 && int.Parse(DateFile.instance.GetItemDate(weapon2, 999, true)) - (int.Parse(DateFile.instance.GetItemDate(weapon2, 8, true)) - 1) == weaponId) || (weapon3 > 0 && int.Parse(DateFile.instance.GetItemDate(weapon3, 999, true)) - (int.Parse(DateFile.instance.GetItemDate(weapon3, 8, true)) - 1) == weaponId))
							{
								needWeapon = false;
							}
							if (needWeapon)
							{
								for (int k = 0; k < itemsByTyp[1].Count; k++)
								{
									int ownedWeaponId = itemsByTyp[1][k];
									if (ownedWeaponId > 0 && ownedWeaponId - (int.Parse(DateFile.instance.GetItemDate(ownedWeaponId, 8, true)) - 1) == weaponId)
									{
										needWeapon = false;
										break;
									}
								}
							}
							if (needWeapon)
							{
								needWeapons.Add(weaponId);
							}
						}
					}
					if (UnityEngine.Random.Range(0, 100) < needWeapons.Count * 10)
					{
						DateFile.instance.GetItem(actorId, needWeapons[UnityEngine.Random.Range(0, needWeapons.Count)] + Mathf.Clamp(DateFile.instance.GetItemRandLevel(actorGangLevel), 0, 8), 1, true, -1, 0);
						needGangItem = false;
					}
				}
			}
			if (needGangItem)
			{
				List<int> needItems = new List<int>();
				// Gang row field 502 lists supplies as 'baseId&count' entries separated by '|'. An
				// entry with a positive base id and count is wanted when no owned key-0 item has
				// that base id.
				string[] gangItems = DateFile.instance.presetGangGroupDateValue[gangValueId][502].Split(new char[]
				{
					'|'
				});
				for (int i = 0; i < gangItems.Length; i++)
				{
					int needItemId = int.Parse(gangItems[i].Split(new char[]
					{
						'&'
					})[0]);
					if (needItemId > 0 && int.Parse(gangItems[i].Split(new char[]
					{
						'&'
					})[1]) > 0)
					{
						bool needItem = true;
						for (int j = 0; j < itemsByTyp[0].Count; j++)
						{
							int ownedId = itemsByTyp[0][j];
							if (ownedId > 0 && ownedId - (int.Parse(DateFile.instance.GetItemDate(ownedId, 8, true)) - 1) == needItemId)
							{
								needItem = false;
								break;
							}
						}
						if (needItem)
						{
							needItems.Add(needItemId);
						}
					}
				}
				if (UnityEngine.Random.Range(0, 100) < needItems.Count * 10)
				{
					int getItemId = needItems[UnityEngine.Random.Range(0, needItems.Count)];
					int itemLevel = DateFile.instance.GetItemRandLevel(actorGangLevel);
					// Items whose preset kind (column 5) is 31 get a smaller level offset:
					// itemLevel / 2 + 1 clamped to 0..5, so itemLevel 6 gives 4. Other items use
					// itemLevel clamped to 0..8.
					DateFile.instance.GetItem(actorId, getItemId + ((int.Parse(DateFile.instance.presetitemDate[getItemId][5]) == 31) ? Mathf.Clamp(itemLevel / 2 + 1, 0, 5) : Mathf.Clamp(itemLevel, 0, 8)), 1, true, -1, 0);
				}
			}
		}
		// At most one of these branches runs per turn, in this priority: act against a hated
		// actor, loot the dead, give to a friend, lose an item on 10%, then shop or ask for items.
		if (needGangItem)
		{
			// Acting against a hated actor needs a roll under goodness column 4; it then splits
			// 50/50 between taking resources and taking an item.
			if (hatedActors.Count > 0 && UnityEngine.Random.Range(0, 100) < int.Parse(DateFile.instance.goodnessDate[actorGoodness][4]))
			{
				int hatedId = hatedActors[UnityEngine.Random.Range(0, hatedActors.Count)];
				if (UnityEngine.Random.Range(0, 100) < 50)
				{
					int robSize = this.ResourceSize(hatedId, resourceTyp, 20, 30);
					if (hatedId != mianActorId || robSize >= 250)
					{
						// Against the main actor the robbery becomes a type-0 player event on a
						// 75% roll, but only if the actor's field 993 plus actorResources[3] * 100
						// reaches the main actor's field 993.
						if (hatedId == mianActorId && UnityEngine.Random.Range(0, 100) < 75 && battleValue + actorResources[3] * 100 >= int.Parse(DateFile.instance.GetActorDate(hatedId, 993, false)))
						{
							this.AISetEvent(0, new int[]
							{
								0,
								actorId,
								204,
								actorId,
								resourceTyp,
								robSize
							});
						}
						else if (UnityEngine.Random.Range(0, 100) < 50 + actorResources[3])
						{
							// Success here came from a roll under 50 plus actorResources[3].
							// Either outcome changes the actor's own mood by goodness column 102
							// and costs fame 103.
							UIDate.instance.ChangeTwoActorResource(hatedId, actorId, resourceTyp, robSize, true);
							if (hatedId == mianActorId)
							{
								this.aiTrunEvents.Add(new int[]
								{
									207,
									partId,
									placeId,
									actorId,
									resourceTyp
								});
							}
							this.AiMoodChange(hatedId, -2);
							this.AISetMassage(10, actorId, partId, placeId, new int[]
							{
								0,
								resourceTyp
							}, hatedId, true);
						}
						else
						{
							if (hatedId == mianActorId)
							{
								this.aiTrunEvents.Add(new int[]
								{
									214,
									partId,
									placeId,
									actorId
								});
							}
							this.AiMoodChange(hatedId, -1);
							this.AISetMassage(11, actorId, partId, placeId, new int[]
							{
								0,
								resourceTyp
							}, hatedId, true);
						}
						this.AiMoodChange(actorId, int.Parse(DateFile.instance.goodnessDate[DateFile.instance.GetActorGoodness(actorId)][102]));
						this.AiFameChange(actorId, 103, 1, 0);
						this.AICantMove(actorId);
						this.AICantMove(hatedId);
					}
				}
				else
				{
					List<int> hatedItems = new List<int>();
					List<int> hatedItemIds = new List<int>(DateFile.instance.actorItemsDate[hatedId].Keys);
					for (int i = 0; i < hatedItemIds.Count; i++)
					{
						int hatedItemId = hatedItemIds[i];
						if (hatedItemId > 0 && int.Parse(DateFile.instance.GetItemDate(hatedItemId, 3, true)) != 0)
						{
							int hatedItemTyp = int.Parse(DateFile.instance.GetItemDate(hatedItemId, 5, true));
							// Kinds 35 and 37 are skipped when the actor's gang sets fields 7 and
							// 15, respectively, to 1.
							if ((hatedItemTyp != 35 || int.Parse(DateFile.instance.GetGangDate(gangId, 7)) != 1) && (hatedItemTyp != 37 || int.Parse(DateFile.instance.GetGangDate(gangId, 15)) != 1))
							{
								hatedItems.Add(hatedItemId);
							}
						}
					}
					if (hatedItems.Count > 0)
					{
						int stealItemId = hatedItems[UnityEngine.Random.Range(0, hatedItems.Count)];
						if (hatedId == mianActorId && UnityEngine.Random.Range(0, 100) < 75 && battleValue + actorResources[3] * 100 >= int.Parse(DateFile.instance.GetActorDate(hatedId, 993, false)))
						{
							this.AISetEvent(0, new int[]
							{
								0,
								actorId,
								201,
								actorId,
								stealItemId
							});
						}
						else if (int.Parse(DateFile.instance.GetItemDate(stealItemId, 6, true)) == 1 || UnityEngine.Random.Range(0, 100) < 25 + actorResources[3])
						{
							// Whole-item theft happens for items with field 6 = 1 or on a roll of
							// 25 plus actorResources[3]; otherwise the item only loses a
							// durability point.
							if (hatedId == mianActorId)
							{
								this.aiTrunEvents.Add(new int[]
								{
									206,
									partId,
									placeId,
									actorId,
									int.Parse(DateFile.instance.GetItemDate(stealItemId, 999, true))
								});
							}
							this.AiMoodChange(hatedId, -int.Parse(DateFile.instance.GetItemDate(stealItemId, 103, true)));
							this.AISetMassage(14, actorId, partId, placeId, new int[]
							{
								0,
								int.Parse(DateFile.instance.GetItemDate(stealItemId, 999, true))
							}, hatedId, true);
							DateFile.instance.ChangeTwoActorItem(hatedId, actorId, stealItemId, 1, -1);
						}
						else
						{
							if (hatedId == mianActorId)
							{
								this.aiTrunEvents.Add(new int[]
								{
									208,
									partId,
									placeId,
									actorId,
									int.Parse(DateFile.instance.GetItemDate(stealItemId, 999, true))
								});
							}
							this.AiMoodChange(hatedId, -int.Parse(DateFile.instance.GetItemDate(stealItemId, 103, true)) / 2);
							this.AISetMassage(15, actorId, partId, placeId, new int[]
							{
								0,
								int.Parse(DateFile.instance.GetItemDate(stealItemId, 999, true))
							}, hatedId, true);
							DateFile.instance.ChangeItemHp(hatedId, stealItemId, -1, 0, true);
						}
						this.AiMoodChange(actorId, int.Parse(DateFile.instance.goodnessDate[DateFile.instance.GetActorGoodness(actorId)][102]));
						this.AiFameChange(actorId, 103, 1, 0);
						this.AICantMove(actorId);
						this.AICantMove(hatedId);
					}
				}
			}
			else if (dieActors.Count > 0 && UnityEngine.Random.Range(0, 100) < int.Parse(DateFile.instance.goodnessDate[actorGoodness][21]) && UnityEngine.Random.Range(0, 100) < 25 + actorResources[2])
			{
				// Looting needed both a roll under goodness column 21 and one under 25 plus
				// actorResources[2]; the loot itself works as in the first branch.
				int deadId = dieActors[UnityEngine.Random.Range(0, dieActors.Count)];
				if (UnityEngine.Random.Range(0, 100) < 50)
				{
					this.AiMoodChange(actorId, int.Parse(DateFile.instance.goodnessDate[DateFile.instance.GetActorGoodness(actorId)][102]));
					this.AiFameChange(actorId, 104, 1, 0);
					this.AISetMassage(9, actorId, partId, placeId, new int[]
					{
						0,
						resourceTyp
					}, deadId, true);
					UIDate.instance.ChangeTwoActorResource(deadId, actorId, resourceTyp, this.ResourceSize(deadId, resourceTyp, 20, 30), true);
					this.AICantMove(actorId);
				}
				else if (DateFile.instance.actorItemsDate[deadId].Count > 0)
				{
					List<int> deadItemIds = new List<int>(DateFile.instance.actorItemsDate[deadId].Keys);
					int takenItemId = deadItemIds[UnityEngine.Random.Range(0, deadItemIds.Count)];
					this.AiFameChange(actorId, 104, 1, 0);
					this.AISetMassage(13, actorId, partId, placeId, new int[]
					{
						0,
						int.Parse(DateFile.instance.GetItemDate(takenItemId, 999, true))
					}, deadId, true);
					this.AiMoodChange(actorId, int.Parse(DateFile.instance.goodnessDate[DateFile.instance.GetActorGoodness(actorId)][102]));
					DateFile.instance.ChangeTwoActorItem(deadId, actorId, takenItemId, 1, -1);
					this.AICantMove(actorId);
				}
			}
			else if (friendActors.Count > 0 && UnityEngine.Random.Range(0, 100) < int.Parse(DateFile.instance.goodnessDate[actorGoodness][2]))
			{
				// Friend gifts need a roll under goodness column 2. A resource gift also needs
				// more than half the gang base of that resource, so with a base of 2000 the actor
				// must hold over 1000.
				if (UnityEngine.Random.Range(0, 100) < 50 && resources[resourceTyp] > gangResourceBase * 50 / 100)
				{
					int giftFriendId = friendActors[UnityEngine.Random.Range(0, friendActors.Count)];
					int giveSize = this.ResourceSize(actorId, resourceTyp, 20, 30);
					if (giftFriendId == mianActorId)
					{
						this.aiTrunEvents.Add(new int[]
						{
							205,
							partId,
							placeId,
							actorId,
							resourceTyp
						});
					}
					this.AiMoodChange(actorId, int.Parse(DateFile.instance.goodnessDate[DateFile.instance.GetActorGoodness(actorId)][101]));
					this.AiMoodChange(giftFriendId, 2);
					this.AiFameChange(actorId, 11, 1, giftFriendId);
					this.AISetMassage(12, actorId, partId, placeId, new int[]
					{
						resourceTyp,
						0
					}, giftFriendId, true);
					UIDate.instance.ChangeTwoActorResource(actorId, giftFriendId, resourceTyp, giveSize, true);
					this.AICantMove(actorId);
					this.AICantMove(giftFriendId);
				}
				else if (DateFile.instance.actorItemsDate[actorId].Count > int.Parse(DateFile.instance.presetGangGroupDateValue[gangValueId][713]))
				{
					// Item gifts only happen when the actor has more item entries than gang field
					// 713. A gift must be usable, not of the kind in actor field 202, and at most
					// the level in goodness column 3.
					int giftTargetId = friendActors[UnityEngine.Random.Range(0, friendActors.Count)];
					List<int> giftItems = new List<int>();
					for (int i = 0; i < itemIds.Count; i++)
					{
						int ownItemId = itemIds[i];
						if (ownItemId > 0 && int.Parse(DateFile.instance.GetItemDate(ownItemId, 3, true)) != 0 && int.Parse(DateFile.instance.GetItemDate(ownItemId, 5, true)) != int.Parse(DateFile.instance.GetActorDate(actorId, 202, false)) && int.Parse(DateFile.instance.GetItemDate(ownItemId, 8, true)) <= int.Parse(DateFile.instance.goodnessDate[actorGoodness][3]))
						{
							giftItems.Add(ownItemId);
						}
					}
					if (giftItems.Count > 0)
					{
						int giftItemId = giftItems[UnityEngine.Random.Range(0, giftItems.Count)];
						if (giftTargetId == mianActorId)
						{
							this.aiTrunEvents.Add(new int[]
							{
								204,
								partId,
								placeId,
								actorId,
								int.Parse(DateFile.instance.GetItemDate(giftItemId, 999, true))
							});
						}
						this.AiMoodChange(actorId, int.Parse(DateFile.instance.goodnessDate[DateFile.instance.GetActorGoodness(actorId)][101]));
						this.AiMoodChange(giftTargetId, int.Parse(DateFile.instance.GetItemDate(giftItemId, 103, true)));
						this.AiFameChange(actorId, 11, 1, giftTargetId);
						this.AISetMassage(16, actorId, partId, placeId, new int[]
						{
							int.Parse(DateFile.instance.GetItemDate(giftItemId, 999, true)),
							0
						}, giftTargetId, true);
						DateFile.instance.ChangeTwoActorItem(actorId, giftTargetId, giftItemId, 1, -1);
						this.AICantMove(actorId);
						this.AICantMove(giftTargetId);
					}
				}
			}
			else if (UnityEngine.Random.Range(0, 100) < 10)
			{
				// Item loss picks among usable items only.
				List<int> loseItems = new List<int>();
				for (int i = 0; i < itemIds.Count; i++)
				{
					int candidateId = itemIds[i];
					if (candidateId > 0 && int.Parse(DateFile.instance.GetItemDate(candidateId, 3, true)) != 0)
					{
						loseItems.Add(candidateId);
					}
				}
				if (loseItems.Count > 0)
				{
					int lostItemId = loseItems[UnityEngine.Random.Range(0, loseItems.Count)];
					// An item with field 6 = 1 is always lost outright. Others vanish on a roll
					// under 25 minus actorResources[6] and otherwise lose one durability point.
					if (int.Parse(DateFile.instance.GetItemDate(lostItemId, 6, true)) == 1 || UnityEngine.Random.Range(0, 100) < 25 - actorResources[6])
					{
						this.AiMoodChange(actorId, -int.Parse(DateFile.instance.GetItemDate(lostItemId, 103, true)));
						this.AISetMassage(21, actorId, partId, placeId, new int[]
						{
							int.Parse(DateFile.instance.GetItemDate(lostItemId, 999, true))
						}, -1, true);
						DateFile.instance.LoseItem(actorId, lostItemId, 1, true, true);
					}
					else
					{
						this.AiMoodChange(actorId, -int.Parse(DateFile.instance.GetItemDate(lostItemId, 103, true)) / 2);
						this.AISetMassage(22, actorId, partId, placeId, new int[]
						{
							int.Parse(DateFile.instance.GetItemDate(lostItemId, 999, true))
						}, -1, true);
						DateFile.instance.ChangeItemHp(actorId, lostItemId, -1, 0, true);
					}
				}
			}
			else if (DateFile.instance.actorItemsDate[actorId].Count < int.Parse(DateFile.instance.presetGangGroupDateValue[gangValueId][713]))
			{
				// Shopping happens when the actor has fewer item entries than gang field 713 and
				// holds at least the base price (aiShopingDate column 1) of this turn's resource
				// kind.
				int shopCost = int.Parse(DateFile.instance.aiShopingDate[resourceTyp][1]);
				if (resources[resourceTyp] >= shopCost)
				{
					// The shop row is resourceTyp + 100 for resource 2 half the time, and for
					// resource 4 when gang field 1 is non-zero; otherwise it is resourceTyp
					// itself.
					int shopTyp = (resourceTyp == 2 && UnityEngine.Random.Range(0, 100) < 50) || (resourceTyp == 4 && int.Parse(DateFile.instance.GetGangDate(gangId, 1)) != 0) ? (resourceTyp + 100) : resourceTyp;
					int shopSkill = int.Parse(DateFile.instance.aiShopingDate[shopTyp][4]);
					// With a skill field in column 4, the chance is (skill - 30) * 150 / 100; with
					// column 4 = 0, the fixed chance in column 5 is used.
					int shopChance = (shopSkill != 0) ? ((int.Parse(DateFile.instance.GetActorDate(actorId, shopSkill, true)) - 30) * 150 / 100) : int.Parse(DateFile.instance.aiShopingDate[shopTyp][5]);
					if (UnityEngine.Random.Range(0, 100) < shopChance + actorResources[0])
					{
						string[] shopItems = DateFile.instance.aiShopingDate[shopTyp][101].Split(new char[]
						{
							'|'
						});
						int baseItemId = int.Parse(shopItems[UnityEngine.Random.Range(0, shopItems.Length)]);
						if (baseItemId > 0)
						{
							int levelCost = int.Parse(DateFile.instance.aiShopingDate[shopTyp][3]);
							int levelChance = int.Parse(DateFile.instance.aiShopingDate[shopTyp][103]);
							// Possible level upgrades are spare money divided by (price * column 3
							// / 10), plus shopChance / 25, capped by column 102. Example: holding
							// 1000 at price 100 with column 3 = 5 gives 900 / 50 = 18, plus 40 /
							// 25 = 1, then the cap applies. Each step succeeds on column 103
							// scaled by (100 + actorResources[6]) percent.
							int maxLevelUp = Mathf.Min((resources[resourceTyp] - shopCost) / (shopCost * levelCost / 10) + shopChance / 25, int.Parse(DateFile.instance.aiShopingDate[shopTyp][102]));
							int levelUp = 0;
							int levelUpChance = levelChance * (100 + actorResources[6]) / 100;
							for (int i = 0; i < maxLevelUp; i++)
							{
								if (UnityEngine.Random.Range(0, 100) < levelUpChance)
								{
									levelUp++;
								}
							}
							// Adding levelUp to the base id buys the upgraded item, so the ids of
							// one line are taken to be consecutive by level.
							int buyItemId = baseItemId + levelUp;
							if (buyItemId > 0)
							{
								int buyItemTyp = int.Parse(DateFile.instance.GetItemDate(buyItemId, 5, true));
								// The purchase is dropped entirely when gang field 7 is 1 and the
								// item is of kind 35 or 37.
								if (int.Parse(DateFile.instance.GetGangDate(gangId, 7)) != 1 || (buyItemTyp != 35 && buyItemTyp != 37))
								{
									int newItemId = DateFile.instance.GetItem(actorId, buyItemId, 1, true, -1, 0);
									if (int.Parse(DateFile.instance.GetItemDate(newItemId, 8, true)) >= 8)
									{
										this.aiTrunEvents.Add(new int[]
										{
											201,
											partId,
											placeId,
											actorId,
											int.Parse(DateFile.instance.GetItemDate(newItemId, 999, true))
										});
										this.AISetMassage(17, actorId, partId, placeId, new int[]
										{
											resourceTyp,
											int.Parse(DateFile.instance.GetItemDate(newItemId, 999, true))
										}, -1, true);
									}
									else
									{
										this.AISetMassage(60, actorId, partId, placeId, new int[]
										{
											resourceTyp,
											int.Parse(DateFile.instance.GetItemDate(newItemId, 999, true))
										}, -1, true);
									}
									this.AiMoodChange(actorId, int.Parse(DateFile.instance.GetItemDate(newItemId, 103, true)));
									// Payment is a percentage of current holdings, not the list
									// price: column 2 plus levelUp times column 3. Example: with
									// 1000 held, column 2 = 10 and two upgrades at 5 cost 20%,
									// that is 200.
									UIDate.instance.ChangeResource(actorId, resourceTyp, -(resources[resourceTyp] * (int.Parse(DateFile.instance.aiShopingDate[shopTyp][2]) + levelUp * levelCost) / 100), true);
								}
							}
						}
					}
				}
				else if (UnityEngine.Random.Range(0, 100) < int.Parse(DateFile.instance.goodnessDate[actorGoodness][23]) && mianActorHere)
				{
					// When the actor cannot afford to shop, it may ask the main actor for items
					// (roll under goodness column 23). Only items up to level max(10 -
					// gangLevelAbs, 3) are requested: gangLevelAbs 2 allows level 8, and from 7
					// upward the limit stays at 3.
					int maxItemLevel = Mathf.Max(10 - gangLevelAbs, 3);
					List<int> askItems = new List<int>();
					if (mianActorItem[0].Count > 0)
					{
						for (int i = 0; i < mianActorItem[0].Count; i++)
						{
							int askItemId = mianActorItem[0][i];
							if (int.Parse(DateFile.instance.GetItemDate(askItemId, 8, true)) <= maxItemLevel)
							{
								askItems.Add(askItemId);
							}
						}
					}
					if (int.Parse(DateFile.instance.GetGangDate(gangId, 7)) != 1 && mianActorItem[35].Count > 0)
					{
						for (int i = 0; i < mianActorItem[35].Count; i++)
						{
							int askItemId = mianActorItem[35][i];
							if (int.Parse(DateFile.instance.GetItemDate(askItemId, 8, true)) <= maxItemLevel)
							{
								askItems.Add(askItemId);
							}
						}
					}
					if (int.Parse(DateFile.instance.GetGangDate(gangId, 15)) != 1 && mianActorItem[37].Count > 0)
					{
						for (int i = 0; i < mianActorItem[37].Count; i++)
						{
							int askItemId = mianActorItem[37][i];
							if (int.Parse(DateFile.instance.GetItemDate(askItemId, 8, true)) <= maxItemLevel)
							{
								askItems.Add(askItemId);
							}
						}
					}
					if (askItems.Count > 0)
					{
						this.AISetEvent(6, new int[]
						{
							0,
							actorId,
							223,
							actorId,
							askItems[UnityEngine.Random.Range(0, askItems.Count)]
						});
						this.AICantMove(actorId);
					}
				}
			}
		}
		// Four actor fields regrow toward caps from the gang row each turn. Field 706 caps at ten
		// times gang field 810 and grows by cap / 18; for example, 810 = 36 gives cap 360 and step
		// 20, so 350 rises to the clamp of 360. Fields 801 and 802 use caps 815 and 816 the same
		// way, and field 901 grows by 1 up to 817.
		int data706 = int.Parse(DateFile.instance.GetActorDate(actorId, 706, false));
		int max706 = int.Parse(DateFile.instance.presetGangGroupDateValue[gangValueId][810]) * 10;
		if (data706 < max706)
		{
			// Written straight into actorsDate as a string. A value already at or above its cap is
			// left as it is, not lowered.
			DateFile.instance.actorsDate[actorId][706] = Mathf.Clamp(data706 + max706 / 18, 0, max706).ToString();
		}
		int data801 = int.Parse(DateFile.instance.GetActorDate(actorId, 801, false));
		int max801 = int.Parse(DateFile.instance.presetGangGroupDateValue[gangValueId][815]);
		if (data801 < max801)
		{
			DateFile.instance.actorsDate[actorId][801] = Mathf.Clamp(data801 + max801 / 18, 0, max801).ToString();
		}
		int data802 = int.Parse(DateFile.instance.GetActorDate(actorId, 802, false));
		int max802 = int.Parse(DateFile.instance.presetGangGroupDateValue[gangValueId][816]);
		if (data802 < max802)
		{
			DateFile.instance.actorsDate[actorId][802] = Mathf.Clamp(data802 + max802 / 18, 0, max802).ToString();
		}
		int data901 = int.Parse(DateFile.instance.GetActorDate(actorId, 901, false));
		int max901 = int.Parse(DateFile.instance.presetGangGroupDateValue[gangValueId][817]);
		if (data901 < max901)
		{
			DateFile.instance.actorsDate[actorId][901] = Mathf.Clamp(data901 + 1, 0, max901).ToString();
		}
		// Art ids known at this point; arts learned later in this turn are not in this list.
		List<int> gongFaIds = new List<int>(DateFile.instance.actorGongFas[actorId].Keys);
		if (gongFaIds.Count > 0)
		{
			List<int> unfinishedGongFas = new List<int>();
			List<int> unfinishedFLevels = new List<int>();
			for (int i = 0; i < gongFaIds.Count; i++)
			{
				int ownGongFaId = gongFaIds[i];
				if (ownGongFaId > 0)
				{
					// An art is studied while the first value of GetGongFaLevel is under 100, and
					// practised while GetGongFaFLevel is under 10. One art of each kind may be
					// chosen.
					if (DateFile.instance.GetGongFaLevel(actorId, ownGongFaId)[0] < 100)
					{
						unfinishedGongFas.Add(ownGongFaId);
					}
					if (DateFile.instance.GetGongFaFLevel(actorId, ownGongFaId, false) < 10)
					{
						unfinishedFLevels.Add(ownGongFaId);
					}
				}
			}
			int studyGongFaId = unfinishedGongFas.Count > 0 ? unfinishedGongFas[UnityEngine.Random.Range(0, unfinishedGongFas.Count)] : 0;
			int practiceGongFaId = unfinishedFLevels.Count > 0 ? unfinishedFLevels[UnityEngine.Random.Range(0, unfinishedFLevels.Count)] : 0;
			if (studyGongFaId > 0)
			{
				// Study mishap chance is 15 minus actorResources[5] / 3, giving main-qi +100..200,
				// mood -1 and message 110. Study still gains 30..50 afterwards.
				if (UnityEngine.Random.Range(0, 100) < 15 - actorResources[5] / 3)
				{
					ActorMenu.instance.ChangeMianQi(actorId, UnityEngine.Random.Range(100, 201), 5);
					this.AiMoodChange(actorId, -1);
					this.AISetMassage(110, actorId, partId, placeId, new int[]
					{
						studyGongFaId
					}, -1, true);
				}
				DateFile.instance.ChangeActorGongFa(actorId, studyGongFaId, UnityEngine.Random.Range(30, 51), 0, 0, false);
			}
			if (practiceGongFaId > 0)
			{
				// Practice adds 3..5 to the F level. On a mishap the same amount is also passed as
				// the fifth argument, and main-qi rises by 100 times gongFaDate column 2.
				int fLevelUp = UnityEngine.Random.Range(3, 6);
				int metrics = 0;
				if (UnityEngine.Random.Range(0, 100) < 15 - actorResources[5] / 3)
				{
					metrics = fLevelUp;
					ActorMenu.instance.ChangeMianQi(actorId, 100 * int.Parse(DateFile.instance.gongFaDate[practiceGongFaId][2]), 5);
					this.AiMoodChange(actorId, -1);
					this.AISetMassage(113, actorId, partId, placeId, new int[]
					{
						practiceGongFaId
					}, -1, true);
				}
				DateFile.instance.ChangeActorGongFa(actorId, practiceGongFaId, 0, fLevelUp, metrics, true);
			}
			// Teaching needs a roll under goodness column 5, and the student's |field 20| must be
			// at least the teacher's gangLevelAbs. The gang must also allow outside teaching (gang
			// field 6 = 1) unless both share the gang.
			if (friendActors.Count > 0 && UnityEngine.Random.Range(0, 100) < int.Parse(DateFile.instance.goodnessDate[actorGoodness][5]))
			{
				int studentId = friendActors[UnityEngine.Random.Range(0, friendActors.Count)];
				int teachGongFaId = gongFaIds[UnityEngine.Random.Range(0, gongFaIds.Count)];
				if (teachGongFaId > 0 && gangLevelAbs <= Mathf.Abs(int.Parse(DateFile.instance.GetActorDate(studentId, 20, false))))
				{
					if (int.Parse(DateFile.instance.GetGangDate(gangId, 6)) == 1 || gangId == int.Parse(DateFile.instance.GetActorDate(studentId, 19, false)))
					{
						bool taught = false;
						// Chance falls by 10 per point of gongFaDate column 2, so column 2 = 7
						// gives 30%.
						if (UnityEngine.Random.Range(0, 100) < 100 - int.Parse(DateFile.instance.gongFaDate[teachGongFaId][2]) * 10)
						{
							bool hasGongFa = DateFile.instance.actorGongFas[studentId].ContainsKey(teachGongFaId);
							bool improved = false;
							if (hasGongFa)
							{
								int teachLevel = DateFile.instance.GetGongFaLevel(actorId, teachGongFaId)[0];
								if (teachLevel > DateFile.instance.GetGongFaLevel(studentId, teachGongFaId)[0])
								{
									// A student who knows the art at a lower level gains 20% of
									// the teacher's level, at least 1, so a teacher at 80 gives
									// +16. A student already at or above the teacher's level
									// counts as a failed lesson.
									DateFile.instance.ChangeActorGongFa(studentId, teachGongFaId, Mathf.Max(teachLevel * 20 / 100, 1), 0, 0, true);
									improved = true;
								}
							}
							else
							{
								DateFile.instance.ChangeActorGongFa(studentId, teachGongFaId, 0, 0, 0, true);
								improved = true;
							}
							if (improved)
							{
								taught = true;
							}
						}
						if (taught)
						{
							if (studentId == mianActorId)
							{
								this.aiTrunEvents.Add(new int[]
								{
									209,
									partId,
									placeId,
									actorId,
									teachGongFaId
								});
							}
							this.AiMoodChange(actorId, int.Parse(DateFile.instance.goodnessDate[DateFile.instance.GetActorGoodness(actorId)][101]));
							this.AiMoodChange(studentId, int.Parse(DateFile.instance.gongFaDate[teachGongFaId][2]));
							this.AiFameChange(actorId, 13, 1, studentId);
							this.AISetMassage(25, actorId, partId, placeId, new int[]
							{
								0,
								teachGongFaId
							}, studentId, true);
						}
						else
						{
							if (studentId == mianActorId)
							{
								this.aiTrunEvents.Add(new int[]
								{
									213,
									partId,
									placeId,
									actorId,
									teachGongFaId
								});
							}
							this.AISetMassage(26, actorId, partId, placeId, new int[]
							{
								0,
								teachGongFaId
							}, studentId, true);
						}
						this.AICantMove(actorId);
						this.AICantMove(studentId);
					}
				}
			}
		}
		// Gang row field 601 lists arts as 'baseId&count'. Within each group, the first id the
		// actor does not know becomes a candidate and the scan of that group stops. Each known id
		// before it may first add a matching book to actorBookDate.
		if (!isFamily)
		{
			List<int> newGongFas = new List<int>();
			string[] gangGongFas = DateFile.instance.presetGangGroupDateValue[gangValueId][601].Split(new char[]
			{
				'|'
			});
			for (int i = 0; i < gangGongFas.Length; i++)
			{
				int baseGongFaId = int.Parse(gangGongFas[i].Split(new char[]
				{
					'&'
				})[0]);
				if (baseGongFaId > 0)
				{
					int gongFaCount = int.Parse(gangGongFas[i].Split(new char[]
					{
						'&'
					})[1]);
					for (int j = 0; j < gongFaCount; j++)
					{
						int gangGongFaId = baseGongFaId + j;
						if (!gongFaIds.Contains(gangGongFaId))
						{
							newGongFas.Add(gangGongFaId);
							break;
						}
						// Book chance is 50 minus five times gongFaDate column 2. No book is added
						// when actorBookDate already holds one for that art.
						if (UnityEngine.Random.Range(0, 100) < 50 - int.Parse(DateFile.instance.gongFaDate[gangGongFaId][2]) * 5)
						{
							bool needBook = true;
							if (DateFile.instance.actorBookDate.ContainsKey(actorId))
							{
								for (int k = 0; k < DateFile.instance.actorBookDate[actorId].Count; k++)
								{
									int bookId = DateFile.instance.actorBookDate[actorId][k];
									int bookGongFaId = int.Parse(DateFile.instance.GetItemDate(bookId, 32, true));
									if (bookGongFaId == gangGongFaId)
									{
										needBook = false;
										break;
									}
								}
							}
							if (needBook)
							{
								DateFile.instance.SetActorBook(actorId, DateFile.instance.MakeNewItem(gangGongFaId + ((UnityEngine.Random.Range(0, 100) < 20) ? 700000 : 500000), 0, 0, 50, 20), 15);
							}
						}
					}
				}
			}
			if (newGongFas.Count > 0)
			{
				int learnGongFaId = newGongFas[UnityEngine.Random.Range(0, newGongFas.Count)];
				// One new gang art is learned each turn when any is available. The physical book
				// is also given on a roll under 10 - column 2 * 150 / 100, so column 2 = 4 gives
				// 4%.
				if (UnityEngine.Random.Range(0, 100) < 10 - int.Parse(DateFile.instance.gongFaDate[learnGongFaId][2]) * 150 / 100)
				{
					DateFile.instance.GetItem(actorId, learnGongFaId + ((UnityEngine.Random.Range(0, 100) < 20) ? 700000 : 500000), 1, true, -1, 0);
				}
				DateFile.instance.SetActorBook(actorId, DateFile.instance.MakeNewItem(learnGongFaId + ((UnityEngine.Random.Range(0, 100) < 20) ? 700000 : 500000), 0, 0, 50, 20), 15);
				DateFile.instance.ChangeActorGongFa(actorId, learnGongFaId, 0, 0, 0, true);
			}
		}
		// On a 10% roll a record (actor, part, place, size) goes into getGongFaId. Size starts at
		// 1 and gains 1 for each of nine rolls under 5 + actorResources[6] / 5.
		if (UnityEngine.Random.Range(0, 100) < 10)
		{
			int gongFaSize = 1;
			for (int i = 0; i < 9; i++)
			{
				if (UnityEngine.Random.Range(0, 100) < 5 + actorResources[6] / 5)
				{
					gongFaSize++;
				}
			}
			this.getGongFaId.Add(new int[]
			{
				actorId,
				partId,
				placeId,
				gongFaSize
			});
		}
		else if (UnityEngine.Random.Range(0, 100) < int.Parse(DateFile.instance.goodnessDate[actorGoodness][23]) && mianActorHere)
		{
			// Otherwise the actor may ask the main actor for an art the main actor has at level 80
			// or more and better than the actor's own. Each such art qualifies on a roll under (10
			// - column 2) * 10.
			List<int> mianGongFas = new List<int>(DateFile.instance.actorGongFas[mianActorId].Keys);
			if (mianGongFas.Count > 0)
			{
				List<int> askGongFas = new List<int>();
				for (int i = 0; i < mianGongFas.Count; i++)
				{
					int mianGongFaId = mianGongFas[i];
					int mianGongFaLevel = DateFile.instance.GetGongFaLevel(mianActorId, mianGongFaId)[0];
					if (mianGongFaLevel >= 80 && mianGongFaLevel > DateFile.instance.GetGongFaLevel(actorId, mianGongFaId)[0] && UnityEngine.Random.Range(0, 100) < (10 - int.Parse(DateFile.instance.gongFaDate[mianGongFaId][2])) * 10)
					{
						askGongFas.Add(mianGongFaId);
					}
				}
				if (askGongFas.Count > 0)
				{
					this.AISetEvent(7, new int[]
					{
						0,
						actorId,
						224,
						actorId,
						askGongFas[UnityEngine.Random.Range(0, askGongFas.Count)]
					});
					this.AICantMove(actorId);
				}
			}
		}
		else if (otherActors.Count > 0 && UnityEngine.Random.Range(0, 100) < int.Parse(DateFile.instance.goodnessDate[actorGoodness][6]))
		{
			// Otherwise it may try to learn an art from another actor here, after a roll under
			// goodness column 6 and then one under 25 plus actorResources[1]. Each candidate is
			// one random art of one actor.
			if (UnityEngine.Random.Range(0, 100) < 25 + actorResources[1])
			{
				List<int[]> targetGongFas = new List<int[]>();
				for (int i = 0; i < otherActors.Count; i++)
				{
					if (DateFile.instance.actorGongFas[otherActors[i]].Count > 0)
					{
						List<int> otherGongFas = new List<int>(DateFile.instance.actorGongFas[otherActors[i]].Keys);
						int otherGongFaId = otherGongFas[UnityEngine.Random.Range(0, otherGongFas.Count)];
						if (otherGongFaId > 0)
						{
							targetGongFas.Add(new int[]
							{
								otherActors[i],
								otherGongFaId,
								DateFile.instance.GetGongFaLevel(otherActors[i], otherGongFaId)[0]
							});
						}
					}
				}
				if (targetGongFas.Count > 0)
				{
					int pick = UnityEngine.Random.Range(0, targetGongFas.Count);
					int stealGongFaId = targetGongFas[pick][1];
					int ownerId = targetGongFas[pick][0];
					bool stolen = false;
					if (UnityEngine.Random.Range(0, 100) < 100 - int.Parse(DateFile.instance.gongFaDate[stealGongFaId][2]) * 10)
					{
						// A known art at a lower level gains 20% of the owner's level (at least
						// 1). Every other case, including an already known art at an equal or
						// higher level, goes through ChangeActorGongFa with zero values and still
						// counts as learned.
						if (DateFile.instance.actorGongFas[actorId].ContainsKey(stealGongFaId) && targetGongFas[pick][2] > DateFile.instance.GetGongFaLevel(actorId, stealGongFaId)[0])
						{
							DateFile.instance.ChangeActorGongFa(actorId, stealGongFaId, Mathf.Max(targetGongFas[pick][2] * 20 / 100, 1), 0, 0, true);
							stolen = true;
						}
						else
						{
							DateFile.instance.ChangeActorGongFa(actorId, stealGongFaId, 0, 0, 0, true);
							stolen = true;
						}
					}
					if (stolen)
					{
						if (ownerId == mianActorId)
						{
							this.aiTrunEvents.Add(new int[]
							{
								211,
								partId,
								placeId,
								actorId,
								stealGongFaId
							});
						}
						// Whether or not it succeeds, the owner may mark the actor in social list
						// 401 on a roll under the owner's goodness column 15.
						if (UnityEngine.Random.Range(0, 100) < int.Parse(DateFile.instance.goodnessDate[DateFile.instance.GetActorGoodness(ownerId)][15]))
						{
							DateFile.instance.AddSocial(ownerId, actorId, 401);
						}
						this.AiMoodChange(ownerId, -int.Parse(DateFile.instance.gongFaDate[stealGongFaId][2]));
						this.AiFameChange(actorId, 101, 1, 0);
						this.AISetMassage(27, actorId, partId, placeId, new int[]
						{
							0,
							stealGongFaId
						}, ownerId, true);
					}
					else
					{
						if (ownerId == mianActorId)
						{
							this.aiTrunEvents.Add(new int[]
							{
								212,
								partId,
								placeId,
								actorId,
								stealGongFaId
							});
						}
						if (UnityEngine.Random.Range(0, 100) < int.Parse(DateFile.instance.goodnessDate[DateFile.instance.GetActorGoodness(ownerId)][15]))
						{
							DateFile.instance.AddSocial(ownerId, actorId, 401);
						}
						this.AiMoodChange(ownerId, -int.Parse(DateFile.instance.gongFaDate[stealGongFaId][2]) / 2);
						this.AiFameChange(actorId, 101, 1, 0);
						this.AISetMassage(28, actorId, partId, placeId, new int[]
						{
							0,
							stealGongFaId
						}, ownerId, true);
					}
					this.AICantMove(actorId);
					this.AICantMove(ownerId);
					this.AiMoodChange(actorId, int.Parse(DateFile.instance.goodnessDate[DateFile.instance.GetActorGoodness(actorId)][102]));
				}
			}
		}
		// At most one social branch runs. A roll under goodness column 20 leads to hostility;
		// otherwise the actor tries forgiving a hated actor, then dealing with a friend, then with
		// a stranger, each only if such actors are here.
		if (UnityEngine.Random.Range(0, 100) < int.Parse(DateFile.instance.goodnessDate[actorGoodness][20]))
		{
			// At mood 20 or less, friends become possible targets too, and with no target at all
			// the actor may break an existing bond instead.
			bool badMood = mood <= 20;
			List<int> evilTargets = new List<int>(strangerActors);
			if (badMood)
			{
				evilTargets.AddRange(friendActors);
			}
			int evilTargetId = 0;
			if (evilTargets.Count > 0)
			{
				evilTargetId = evilTargets[UnityEngine.Random.Range(0, evilTargets.Count)];
			}
			if (evilTargetId > 0)
			{
				// Hostility chance is minus actorResources[5], plus 30 minus target field 15 / 30,
				// minus target fame / 5, then -25 for equal goodness or +25 for goodness 1 or 2
				// meeting 3 or 4. Example: target field 15 = 600 and fame 50 give 30 - 20 - 10 =
				// 0, and opposed goodness raises it to 25.
				int hateChance = 0;
				hateChance -= actorResources[5];
				hateChance += 30 - int.Parse(DateFile.instance.GetActorDate(evilTargetId, 15, true)) / 30;
				hateChance -= DateFile.instance.GetActorFame(evilTargetId) / 5;
				int targetGoodness = DateFile.instance.GetActorGoodness(evilTargetId);
				if (actorGoodness == targetGoodness)
				{
					hateChance -= 25;
				}
				else if ((actorGoodness == 1 || actorGoodness == 2) && (targetGoodness == 3 || targetGoodness == 4))
				{
					hateChance += 25;
				}
				else if ((targetGoodness == 1 || targetGoodness == 2) && (actorGoodness == 3 || actorGoodness == 4))
				{
					hateChance += 25;
				}
				// The main actor cannot be chosen while 10 - |actor field 20| is at least
				// GetWorldXXLevel(false) + 4.
				if (evilTargetId == mianActorId && 10 - Mathf.Abs(int.Parse(DateFile.instance.GetActorDate(actorId, 20, false))) >= DateFile.instance.GetWorldXXLevel(false) + 4)
				{
					hateChance = 0;
				}
				// Children (field 11 of 14 or less) are never made enemies by this roll.
				if (UnityEngine.Random.Range(0, 100) < hateChance && int.Parse(DateFile.instance.GetActorDate(evilTargetId, 11, false)) > 14)
				{
					DateFile.instance.AddSocial(actorId, evilTargetId, 401);
					this.AiMoodChange(actorId, -1);
					this.AiMoodChange(evilTargetId, -1);
					this.AiFameChange(actorId, 501, 1, evilTargetId);
					this.AISetMassage(38, actorId, partId, placeId, new int[1], evilTargetId, true);
					if (evilTargetId == mianActorId)
					{
						this.aiTrunEvents.Add(new int[]
						{
							231,
							partId,
							placeId,
							actorId
						});
					}
					this.AICantMove(actorId);
					this.AICantMove(evilTargetId);
				}
			}
			else if (badMood)
			{
				// Bond-breaking tries four options in turn, each on its own roll and only if the
				// previous one did not apply: 50% turns a 401 enemy into 402, 40% ends a 301 bond,
				// 30% ends a 308 bond, 20% ends a 306 bond.
				if (UnityEngine.Random.Range(0, 100) < 50 && DateFile.instance.HaveLifeDate(actorId, 401))
				{
					List<int> hateTargets = new List<int>();
					List<int> hateSocial = new List<int>(DateFile.instance.GetActorSocial(actorId, 401, false, false));
					if (hateSocial.Count > 0)
					{
						for (int i = 0; i < hatedActors.Count; i++)
						{
							if (hateSocial.Contains(hatedActors[i]))
							{
								hateTargets.Add(hatedActors[i]);
							}
						}
						if (hateTargets.Count > 0)
						{
							int hateId = hateTargets[UnityEngine.Random.Range(0, hateTargets.Count)];
							// For the main actor the chance is (60000 - favor) out of 60001. Favor
							// 30000 gives about 50%, and favor of 60000 or more rules it out.
							if (hateId != mianActorId || (hateId == mianActorId && UnityEngine.Random.Range(0, 60001) < 60000 - DateFile.instance.GetActorFavor(false, mianActorId, actorId, false, false)))
							{
								DateFile.instance.AddSocial(actorId, hateId, 402);
								this.AiMoodChange(actorId, -2);
								this.AiMoodChange(hateId, -2);
								this.AiFameChange(actorId, 501, 1, hateId);
								this.AISetMassage(39, actorId, partId, placeId, new int[1], hateId, true);
								if (hateId == mianActorId)
								{
									this.aiTrunEvents.Add(new int[]
									{
										228,
										partId,
										placeId,
										actorId
									});
								}
								this.AICantMove(actorId);
								this.AICantMove(hateId);
							}
						}
					}
				}
				else if (UnityEngine.Random.Range(0, 100) < 40 && DateFile.instance.HaveLifeDate(actorId, 301))
				{
					List<int> friendTargets = new List<int>();
					List<int> friendSocial = new List<int>(DateFile.instance.GetActorSocial(actorId, 301, false, false));
					if (friendSocial.Count > 0)
					{
						for (int i = 0; i < friendActors.Count; i++)
						{
							if (friendSocial.Contains(friendActors[i]))
							{
								friendTargets.Add(friendActors[i]);
							}
						}
						if (friendTargets.Count > 0)
						{
							int exFriendId = friendTargets[UnityEngine.Random.Range(0, friendTargets.Count)];
							// The bond with the main actor ends only when a roll in 0..60000 is
							// below 30000 - favor, so favor of 30000 or more protects it.
							if (exFriendId != mianActorId || (exFriendId == mianActorId && UnityEngine.Random.Range(0, 60001) < 30000 - DateFile.instance.GetActorFavor(false, mianActorId, actorId, false, false)))
							{
								DateFile.instance.RemoveActorSocial(actorId, exFriendId, 301);
								this.AiMoodChange(actorId, -5);
								this.AiMoodChange(exFriendId, -5);
								this.AISetMassage(40, actorId, partId, placeId, new int[1], exFriendId, true);
								if (exFriendId == mianActorId)
								{
									this.aiTrunEvents.Add(new int[]
									{
										230,
										partId,
										placeId,
										actorId
									});
								}
								this.AICantMove(actorId);
								this.AICantMove(exFriendId);
							}
						}
					}
				}
				else if (UnityEngine.Random.Range(0, 100) < 30 && DateFile.instance.HaveLifeDate(actorId, 308))
				{
					List<int> brotherTargets = new List<int>();
					List<int> brotherSocial = new List<int>(DateFile.instance.GetActorSocial(actorId, 308, false, false));
					if (brotherSocial.Count > 0)
					{
						for (int i = 0; i < friendActors.Count; i++)
						{
							if (brotherSocial.Contains(friendActors[i]))
							{
								brotherTargets.Add(friendActors[i]);
							}
						}
						if (brotherTargets.Count > 0)
						{
							int brotherId = brotherTargets[UnityEngine.Random.Range(0, brotherTargets.Count)];
							if (brotherId != mianActorId || (brotherId == mianActorId && UnityEngine.Random.Range(0, 60001) < 30000 - DateFile.instance.GetActorFavor(false, mianActorId, actorId, false, false)))
							{
								DateFile.instance.RemoveActorSocial(actorId, brotherId, 308);
								this.AiMoodChange(actorId, -10);
								this.AiMoodChange(brotherId, -10);
								this.AISetMassage(41, actorId, partId, placeId, new int[1], brotherId, true);
								if (brotherId == mianActorId)
								{
									this.aiTrunEvents.Add(new int[]
									{
										220,
										partId,
										placeId,
										actorId
									});
								}
								this.AICantMove(actorId);
								this.AICantMove(brotherId);
							}
						}
					}
				}
				else if (UnityEngine.Random.Range(0, 100) < 20 && DateFile.instance.HaveLifeDate(actorId, 306))
				{
					List<int> loverTargets = new List<int>();
					List<int> loverSocial = new List<int>(DateFile.instance.GetActorSocial(actorId, 306, false, false));
					if (loverSocial.Count > 0)
					{
						for (int i = 0; i < friendActors.Count; i++)
						{
							if (loverSocial.Contains(friendActors[i]))
							{
								loverTargets.Add(friendActors[i]);
							}
						}
						if (loverTargets.Count > 0)
						{
							int exLoverId = loverTargets[UnityEngine.Random.Range(0, loverTargets.Count)];
							if (exLoverId != mianActorId || (exLoverId == mianActorId && UnityEngine.Random.Range(0, 60001) < 30000 - DateFile.instance.GetActorFavor(false, mianActorId, actorId, false, false)))
							{
								DateFile.instance.RemoveActorSocial(actorId, exLoverId, 306);
								this.AiMoodChange(actorId, -20);
								this.AiMoodChange(exLoverId, -20);
								this.AISetMassage(42, actorId, partId, placeId, new int[1], exLoverId, true);
								if (exLoverId == mianActorId)
								{
									this.aiTrunEvents.Add(new int[]
									{
										229,
										partId,
										placeId,
										actorId
									});
								}
								this.AICantMove(actorId);
								this.AICantMove(exLoverId);
							}
						}
					}
				}
			}
		}
		else if (hatedActors.Count > 0 && UnityEngine.Random.Range(0, 100) < int.Parse(DateFile.instance.goodnessDate[actorGoodness][19]))
		{
			// Forgiveness chance is actorResources[5] plus (target field 15 - 300) / 30 plus
			// target fame / 5; +25 for equal goodness, -25 for opposed goodness, and +25 if also a
			// friend. Example: field 15 = 600 and fame 25 give 10 + 5 = 15, or 40 with equal
			// goodness.
			int forgiveId = hatedActors[UnityEngine.Random.Range(0, hatedActors.Count)];
			int forgiveChance = 0;
			forgiveChance += actorResources[5];
			forgiveChance += (int.Parse(DateFile.instance.GetActorDate(forgiveId, 15, true)) - 300) / 30;
			forgiveChance += DateFile.instance.GetActorFame(forgiveId) / 5;
			int forgiveGoodness = DateFile.instance.GetActorGoodness(forgiveId);
			if (actorGoodness == forgiveGoodness)
			{
				forgiveChance += 25;
			}
			else if ((actorGoodness == 1 || actorGoodness == 2) && (forgiveGoodness == 3 || forgiveGoodness == 4))
			{
				forgiveChance -= 25;
			}
			else if ((forgiveGoodness == 1 || forgiveGoodness == 2) && (actorGoodness == 3 || actorGoodness == 4))
			{
				forgiveChance -= 25;
			}
			if (friendActors.Contains(forgiveId))
			{
				forgiveChance += 25;
			}
			if (UnityEngine.Random.Range(0, 100) < forgiveChance)
			{
				// A pending 701 goal against the forgiven actor is cancelled.
				if (DateFile.instance.GetLifeDate(actorId, 701, 0) == forgiveId)
				{
					DateFile.instance.SetMoveToActor(actorId, -1, 701);
				}
				// A 402 entry is downgraded to 401 (message 48); a plain 401 entry is removed
				// (message 49).
				if (DateFile.instance.GetActorSocial(actorId, 402, false, false).Contains(forgiveId))
				{
					DateFile.instance.RemoveActorSocial(actorId, forgiveId, 402);
					DateFile.instance.AddSocial(actorId, forgiveId, 401);
					if (forgiveId == mianActorId)
					{
						this.aiTrunEvents.Add(new int[]
						{
							221,
							partId,
							placeId,
							actorId
						});
					}
					this.AiMoodChange(actorId, 5);
					this.AiMoodChange(forgiveId, 5);
					this.AISetMassage(48, actorId, partId, placeId, new int[1], forgiveId, true);
				}
				else
				{
					DateFile.instance.RemoveActorSocial(actorId, forgiveId, 401);
					if (forgiveId == mianActorId)
					{
						this.aiTrunEvents.Add(new int[]
						{
							222,
							partId,
							placeId,
							actorId
						});
					}
					this.AiMoodChange(actorId, 5);
					this.AiMoodChange(forgiveId, 5);
					this.AISetMassage(49, actorId, partId, placeId, new int[1], forgiveId, true);
				}
				this.AICantMove(actorId);
				this.AICantMove(forgiveId);
			}
		}
		else if (friendActors.Count > 0)
		{
			// A random friend is chosen as partner for this turn's bond action.
			int partnerId = friendActors[UnityEngine.Random.Range(0, friendActors.Count)];
			int partnerGangId = int.Parse(DateFile.instance.GetActorDate(partnerId, 19, false));
			int partnerGangValueId = DateFile.instance.GetGangValueId(partnerGangId, int.Parse(DateFile.instance.GetActorDate(partnerId, 20, false)));
			// Partners sharing life value 601 or 602 count as one family, and none of the romance,
			// marriage or sibling actions below apply to them.
			bool sameFamily = DateFile.instance.GetLifeDate(partnerId, 601, 0) == DateFile.instance.GetLifeDate(actorId, 601, 0) || DateFile.instance.GetLifeDate(partnerId, 602, 0) == DateFile.instance.GetLifeDate(actorId, 602, 0);
			if (!sameFamily)
			{
				// The main actor consents with a chance of favor / 300 percent. Favor 15000 gives
				// 50%, and 30000 or more always consents.
				bool mianAgree = partnerId != mianActorId || (partnerId == mianActorId && UnityEngine.Random.Range(0, 100) < DateFile.instance.GetActorFavor(false, mianActorId, actorId, false, false) / 300);
				// Marriage needs all of: a 50% roll, a partner outside GetFamily, both over 14, an
				// existing 306 bond, no 309 bond on either side, both gangs allowing it (gang
				// field 803 non-zero), field 2 zero on both, partner field 6 zero, and consent.
				if (UnityEngine.Random.Range(0, 100) < 50 && !DateFile.instance.GetFamily(true, true).Contains(partnerId) && isAdult && int.Parse(DateFile.instance.GetActorDate(partnerId, 11, false)) > 14 && DateFile.instance.GetActorSocial(actorId, 306, false, false).Contains(partnerId) && DateFile.instance.GetActorSocial(actorId, 309, false, false).Count <= 0 && DateFile.instance.GetActorSocial(partnerId, 309, false, false).Count <= 0 && int.Parse(DateFile.instance.presetGangGroupDateValue[gangValueId][803]) != 0 && int.Parse(DateFile.instance.presetGangGroupDateValue[partnerGangValueId][803]) != 0 && int.Parse(DateFile.instance.GetActorDate(actorId, 2, false)) == 0 && int.Parse(DateFile.instance.GetActorDate(partnerId, 2, false)) == 0 && int.Parse(DateFile.instance.GetActorDate(partnerId, 6, false)) == 0 && mianAgree)
				{
					if (partnerId == mianActorId)
					{
						// With the main actor the proposal becomes a type-8 player event instead.
						this.AISetEvent(8, new int[]
						{
							0,
							actorId,
							232,
							actorId
						});
					}
					else
					{
						int actorSex = int.Parse(DateFile.instance.GetActorDate(actorId, 14, false));
						int partnerSex = int.Parse(DateFile.instance.GetActorDate(partnerId, 14, false));
						int partnerGangLevel = Mathf.Abs(int.Parse(DateFile.instance.GetActorDate(partnerId, 20, false)));
						// 306 is removed in both directions, any 705 goal toward the partner is
						// cleared on both sides, and a 309 bond is added.
						DateFile.instance.RemoveActorSocial(actorId, partnerId, 306);
						DateFile.instance.RemoveActorSocial(partnerId, actorId, 306);
						if (DateFile.instance.GetLifeDate(actorId, 705, 0) == partnerId)
						{
							DateFile.instance.SetMoveToActor(actorId, -1, 705);
						}
						if (DateFile.instance.GetLifeDate(partnerId, 705, 0) == actorId)
						{
							DateFile.instance.SetMoveToActor(partnerId, -1, 705);
						}
						DateFile.instance.AddSocial(actorId, partnerId, 309);
						this.AiMoodChange(actorId, 50);
						this.AiMoodChange(partnerId, 50);
						this.AiFameChange(actorId, 5, 5, partnerId);
						this.AiFameChange(partnerId, 5, 5, actorId);
						this.AISetMassage(50, actorId, partId, placeId, new int[1], partnerId, true);
						DateFile.instance.ChangeActorFeature(actorId, 4001, 4002);
						DateFile.instance.ChangeActorFeature(partnerId, 4001, 4002);
						// A child is only possible for partners with different field 14; the one
						// with value 1 is passed as father.
						if (actorSex != int.Parse(DateFile.instance.GetActorDate(partnerId, 14, false)))
						{
							if (actorSex == 1)
							{
								this.AISetChildren(actorId, partnerId, 1, 1);
							}
							else
							{
								this.AISetChildren(partnerId, actorId, 1, 1);
							}
						}
						// Different gangs: one partner moves into the other's gang at the other's
						// |field 20|, negated when gang row field 802 is non-zero. The side whose
						// |field 20| plus field 14 is smaller keeps its gang, with ties decided
						// 50/50. Example: actor 3 + 1 = 4 and partner 6 + 2 = 8, so the partner
						// joins the actor's gang at level 3.
						if (gangId != partnerGangId)
						{
							int baseActorId = partnerId;
							int baseGangId = partnerGangId;
							int toGangId = gangId;
							int toGangQualifications = (int.Parse(DateFile.instance.presetGangGroupDateValue[gangValueId][802]) != 0) ? (-gangLevelAbs) : gangLevelAbs;
							if (partnerGangLevel + partnerSex < gangLevelAbs + actorSex || (UnityEngine.Random.Range(0, 100) < 50 && partnerGangLevel + partnerSex == gangLevelAbs + actorSex))
							{
								baseActorId = actorId;
								baseGangId = gangId;
								toGangId = partnerGangId;
								toGangQualifications = ((int.Parse(DateFile.instance.presetGangGroupDateValue[partnerGangValueId][802]) != 0) ? (-partnerGangLevel) : partnerGangLevel);
							}
							this.AIChangeGong(baseActorId, baseGangId, int.Parse(DateFile.instance.GetActorDate(baseActorId, 20, false)), toGangId, toGangQualifications);
						}
						else if (gangLevelAbs != partnerGangLevel)
						{
							// Same gang but different |field 20|: the one with the larger value
							// takes the other's value, with the sign again from gang row field
							// 802, queued through AIChangeGongLevel.
							int changeActorId = partnerId;
							int gangLevel = partnerGangLevel;
							int toLevel = (int.Parse(DateFile.instance.presetGangGroupDateValue[gangValueId][802]) != 0) ? (-gangLevelAbs) : gangLevelAbs;
							if (partnerGangLevel < gangLevelAbs)
							{
								changeActorId = actorId;
								gangLevel = gangLevelAbs;
								toLevel = ((int.Parse(DateFile.instance.presetGangGroupDateValue[partnerGangValueId][802]) != 0) ? (-partnerGangLevel) : partnerGangLevel);
							}
							this.AIChangeGongLevel(changeActorId, gangId, gangLevel, toLevel);
						}
						// Fame 401 of size 5 goes to both for equal field 14, and again for each
						// of the social types 302, 303, 304, 305, 310 and 311 linking them in
						// either direction.
						if (actorSex == partnerSex)
						{
							this.AiFameChange(actorId, 401, 5, 0);
							this.AiFameChange(partnerId, 401, 5, 0);
						}
						if (DateFile.instance.GetActorSocial(actorId, 302, false, false).Contains(partnerId) || DateFile.instance.GetActorSocial(partnerId, 302, false, false).Contains(actorId))
						{
							this.AiFameChange(actorId, 401, 5, 0);
							this.AiFameChange(partnerId, 401, 5, 0);
						}
						if (DateFile.instance.GetActorSocial(actorId, 303, false, false).Contains(partnerId) || DateFile.instance.GetActorSocial(partnerId, 303, false, false).Contains(actorId))
						{
							this.AiFameChange(actorId, 401, 5, 0);
							this.AiFameChange(partnerId, 401, 5, 0);
						}
						if (DateFile.instance.GetActorSocial(actorId, 304, false, false).Contains(partnerId) || DateFile.instance.GetActorSocial(partnerId, 304, false, false).Contains(actorId))
						{
							this.AiFameChange(actorId, 401, 5, 0);
							this.AiFameChange(partnerId, 401, 5, 0);
						}
						if (DateFile.instance.GetActorSocial(actorId, 305, false, false).Contains(partnerId) || DateFile.instance.GetActorSocial(partnerId, 305, false, false).Contains(actorId))
						{
							this.AiFameChange(actorId, 401, 5, 0);
							this.AiFameChange(partnerId, 401, 5, 0);
						}
						if (DateFile.instance.GetActorSocial(actorId, 310, false, false).Contains(partnerId) || DateFile.instance.GetActorSocial(partnerId, 310, false, false).Contains(actorId))
						{
							this.AiFameChange(actorId, 401, 5, 0);
							this.AiFameChange(partnerId, 401, 5, 0);
						}
						if (DateFile.instance.GetActorSocial(actorId, 311, false, false).Contains(partnerId) || DateFile.instance.GetActorSocial(partnerId, 311, false, false).Contains(actorId))
						{
							this.AiFameChange(actorId, 401, 5, 0);
							this.AiFameChange(partnerId, 401, 5, 0);
						}
					}
					this.AICantMove(actorId);
					this.AICantMove(partnerId);
				}
				else if (UnityEngine.Random.Range(0, 100) < 50 && DateFile.instance.GetActorSocial(actorId, 312, false, false).Contains(partnerId) && DateFile.instance.GetActorSocial(partnerId, 312, false, false).Contains(actorId) && mianAgree)
				{
					// A mutual 312 bond turns into 306 on a 50% roll with consent; with the main
					// actor it becomes a type-8 player event.
					if (partnerId == mianActorId)
					{
						this.AISetEvent(8, new int[]
						{
							0,
							actorId,
							231,
							actorId
						});
					}
					else
					{
						DateFile.instance.RemoveActorSocial(actorId, partnerId, 312);
						DateFile.instance.RemoveActorSocial(partnerId, actorId, 312);
						if (DateFile.instance.GetLifeDate(actorId, 705, 0) == partnerId)
						{
							DateFile.instance.SetMoveToActor(actorId, -1, 705);
						}
						if (DateFile.instance.GetLifeDate(partnerId, 705, 0) == actorId)
						{
							DateFile.instance.SetMoveToActor(partnerId, -1, 705);
						}
						DateFile.instance.AddSocial(actorId, partnerId, 306);
						this.AiMoodChange(actorId, 25);
						this.AiMoodChange(partnerId, 25);
						this.AiFameChange(actorId, 5, 1, partnerId);
						this.AiFameChange(partnerId, 5, 1, actorId);
						this.AISetMassage(51, actorId, partId, placeId, new int[1], partnerId, true);
						// Fame 401 of size 1 is added for a non-zero field 2 on either side, for
						// equal field 14, and for each linking social type 302..305, 310 and 311.
						if (int.Parse(DateFile.instance.GetActorDate(actorId, 2, false)) != 0 || int.Parse(DateFile.instance.GetActorDate(partnerId, 2, false)) != 0)
						{
							this.AiFameChange(actorId, 401, 1, 0);
							this.AiFameChange(partnerId, 401, 1, 0);
						}
						if (int.Parse(DateFile.instance.GetActorDate(actorId, 14, false)) == int.Parse(DateFile.instance.GetActorDate(partnerId, 14, false)))
						{
							this.AiFameChange(actorId, 401, 1, 0);
							this.AiFameChange(partnerId, 401, 1, 0);
						}
						if (DateFile.instance.GetActorSocial(actorId, 302, false, false).Contains(partnerId) || DateFile.instance.GetActorSocial(partnerId, 302, false, false).Contains(actorId))
						{
							this.AiFameChange(actorId, 401, 1, 0);
							this.AiFameChange(partnerId, 401, 1, 0);
						}
						if (DateFile.instance.GetActorSocial(actorId, 303, false, false).Contains(partnerId) || DateFile.instance.GetActorSocial(partnerId, 303, false, false).Contains(actorId))
						{
							this.AiFameChange(actorId, 401, 1, 0);
							this.AiFameChange(partnerId, 401, 1, 0);
						}
						if (DateFile.instance.GetActorSocial(actorId, 304, false, false).Contains(partnerId) || DateFile.instance.GetActorSocial(partnerId, 304, false, false).Contains(actorId))
						{
							this.AiFameChange(actorId, 401, 1, 0);
							this.AiFameChange(partnerId, 401, 1, 0);
						}
						if (DateFile.instance.GetActorSocial(actorId, 305, false, false).Contains(partnerId) || DateFile.instance.GetActorSocial(partnerId, 305, false, false).Contains(actorId))
						{
							this.AiFameChange(actorId, 401, 1, 0);
							this.AiFameChange(partnerId, 401, 1, 0);
						}
						if (DateFile.instance.GetActorSocial(actorId, 310, false, false).Contains(partnerId) || DateFile.instance.GetActorSocial(partnerId, 310, false, false).Contains(actorId))
						{
							this.AiFameChange(actorId, 401, 1, 0);
							this.AiFameChange(partnerId, 401, 1, 0);
						}
						if (DateFile.instance.GetActorSocial(actorId, 311, false, false).Contains(partnerId) || DateFile.instance.GetActorSocial(partnerId, 311, false, false).Contains(actorId))
						{
							this.AiFameChange(actorId, 401, 1, 0);
							this.AiFameChange(partnerId, 401, 1, 0);
						}
					}
					this.AICantMove(actorId);
					this.AICantMove(partnerId);
				}
				else if (!DateFile.instance.GetActorSocial(actorId, 306, false, false).Contains(partnerId) && !DateFile.instance.GetActorSocial(actorId, 312, false, false).Contains(partnerId) && !DateFile.instance.GetActorSocial(partnerId, 312, false, false).Contains(actorId) && UnityEngine.Random.Range(0, 100) < this.AIGetLove(actorId, partnerId))
				{
					// With no 306 or 312 link, a roll under AIGetLove(actor, partner) starts a
					// one-sided 312 bond that AISetOtherLove may make mutual.
					this.AISetOtherLove(mianActorId, actorId, partnerId, partId, placeId);
					this.AICantMove(actorId);
					this.AICantMove(partnerId);
				}
				else if (!isFamily && UnityEngine.Random.Range(0, 100) < 20 && !DateFile.instance.GetActorSocial(actorId, 308, false, false).Contains(partnerId))
				{
					// On a 20% roll, a non-family actor adopts the friend as a child when
					// AIGetChildren allows. Otherwise it may swear a 308 bond from a 301
					// friendship (20%) or a 307 bond (40%).
					if (this.AIGetChildren(actorId, partnerId))
					{
						this.AISetOtherChildren(actorId, partnerId, partId, placeId);
						this.AICantMove(actorId);
						this.AICantMove(partnerId);
					}
					else if ((DateFile.instance.GetActorSocial(actorId, 301, false, false).Contains(partnerId) && UnityEngine.Random.Range(0, 100) < 20) || (DateFile.instance.GetActorSocial(actorId, 307, false, false).Contains(partnerId) && UnityEngine.Random.Range(0, 100) < 40))
					{
						// The 308 bond is refused when they already share 309, 304 or 310, or when
						// either side already has nine 308 entries.
						if (!DateFile.instance.GetActorSocial(actorId, 309, false, false).Contains(partnerId) && !DateFile.instance.GetActorSocial(actorId, 304, false, false).Contains(partnerId) && !DateFile.instance.GetActorSocial(actorId, 310, false, false).Contains(partnerId) && DateFile.instance.GetActorSocial(actorId, 308, false, false).Count < 9 && DateFile.instance.GetActorSocial(partnerId, 308, false, false).Count < 9 && mianAgree)
						{
							if (partnerId == mianActorId)
							{
								this.AISetEvent(8, new int[]
								{
									0,
									actorId,
									233,
									actorId
								});
							}
							else
							{
								DateFile.instance.AddSocial(actorId, partnerId, 308);
								this.AiMoodChange(actorId, 25);
								this.AiMoodChange(partnerId, 25);
								this.AiFameChange(actorId, 3, 1, partnerId);
								this.AiFameChange(partnerId, 3, 1, actorId);
								this.AISetMassage(52, actorId, partId, placeId, new int[1], partnerId, true);
							}
							this.AICantMove(actorId);
							this.AICantMove(partnerId);
						}
					}
				}
			}
		}
		else if (strangerActors.Count > 0)
		{
			// The stranger path draws one random stranger at this place.
			int strangerId = strangerActors[UnityEngine.Random.Range(0, strangerActors.Count)];
			if (strangerId > 0)
			{
				// Liking chance is (field 15 - 300) / 30 plus fame / 5, then ±25 by goodness.
				// Example: field 15 = 450 and fame 20 give 5 + 4 = 9, or 34 with equal goodness.
				int likeChance = 0;
				likeChance += (int.Parse(DateFile.instance.GetActorDate(strangerId, 15, true)) - 300) / 30;
				likeChance += DateFile.instance.GetActorFame(strangerId) / 5;
				int strangerGoodness = DateFile.instance.GetActorGoodness(strangerId);
				if (actorGoodness == strangerGoodness)
				{
					likeChance += 25;
				}
				else if ((actorGoodness == 1 || actorGoodness == 2) && (strangerGoodness == 3 || strangerGoodness == 4))
				{
					likeChance -= 25;
				}
				else if ((strangerGoodness == 1 || strangerGoodness == 2) && (actorGoodness == 3 || actorGoodness == 4))
				{
					likeChance -= 25;
				}
				if (UnityEngine.Random.Range(0, 100) < likeChance)
				{
					// In order: adopt the stranger as a child if AIGetChildren allows; else start
					// a crush (goodness column 18 and AIGetLove rolls, no existing 312 link); else
					// befriend (goodness column 8, stranger at least 6 years old, main actor by
					// favor / 300 percent).
					if (this.AIGetChildren(actorId, strangerId))
					{
						this.AISetOtherChildren(actorId, strangerId, partId, placeId);
						this.AICantMove(actorId);
						this.AICantMove(strangerId);
					}
					else if (!DateFile.instance.GetActorSocial(actorId, 312, false, false).Contains(strangerId) && !DateFile.instance.GetActorSocial(strangerId, 312, false, false).Contains(actorId) && UnityEngine.Random.Range(0, 100) < int.Parse(DateFile.instance.goodnessDate[actorGoodness][18]) && UnityEngine.Random.Range(0, 100) < this.AIGetLove(actorId, strangerId))
					{
						this.AISetOtherLove(mianActorId, actorId, strangerId, partId, placeId);
						this.AICantMove(actorId);
						this.AICantMove(strangerId);
					}
					else if (UnityEngine.Random.Range(0, 100) < int.Parse(DateFile.instance.goodnessDate[actorGoodness][8]) && int.Parse(DateFile.instance.GetActorDate(strangerId, 11, false)) >= 6 && (strangerId != mianActorId || (strangerId == mianActorId && UnityEngine.Random.Range(0, 100) < DateFile.instance.GetActorFavor(false, mianActorId, actorId, false, false) / 300)))
					{
						DateFile.instance.AddSocial(actorId, strangerId, 301);
						this.AiMoodChange(actorId, 5);
						this.AiMoodChange(strangerId, 5);
						this.AiFameChange(actorId, 1, 1, strangerId);
						this.AiFameChange(strangerId, 1, 1, actorId);
						if (strangerId == mianActorId)
						{
							this.aiTrunEvents.Add(new int[]
							{
								223,
								partId,
								placeId,
								actorId
							});
						}
						this.AISetMassage(45, actorId, partId, placeId, new int[1], strangerId, true);
						this.AICantMove(actorId);
						this.AICantMove(strangerId);
					}
				}
			}
		}
		// Adults with friends here may act on a bond, with the chance taken from ageDate column 96
		// for their age clamped to 0..100.
		if (isAdult && friendActors.Count > 0 && UnityEngine.Random.Range(0, 100) < int.Parse(DateFile.instance.ageDate[Mathf.Clamp(age, 0, 100)][96]))
		{
			int sex = int.Parse(DateFile.instance.GetActorDate(actorId, 14, false));
			// Actors whose features include 1001 (field 14 = 1) or 1002 (otherwise) are skipped,
			// and the same check filters partners.
			if (!DateFile.instance.GetActorFeature(actorId).Contains((sex == 1) ? 1001 : 1002))
			{
				List<int> spouses = new List<int>();
				List<int> lovers = new List<int>();
				List<int> crushes = new List<int>();
				for (int i = 0; i < friendActors.Count; i++)
				{
					int otherId = friendActors[i];
					if (!DateFile.instance.GetActorFeature(otherId).Contains((int.Parse(DateFile.instance.GetActorDate(otherId, 14, false)) == 1) ? 1001 : 1002))
					{
						if (int.Parse(DateFile.instance.GetActorDate(otherId, 11, false)) > 14)
						{
							if (int.Parse(DateFile.instance.GetActorDate(otherId, 2, false)) == 0)
							{
								if (DateFile.instance.GetActorSocial(actorId, 309, false, false).Contains(otherId))
								{
									spouses.Add(otherId);
								}
								if (DateFile.instance.GetActorSocial(actorId, 306, false, false).Contains(otherId))
								{
									lovers.Add(otherId);
								}
								if (DateFile.instance.GetActorSocial(actorId, 312, false, false).Contains(otherId))
								{
									crushes.Add(otherId);
								}
							}
						}
					}
				}
				// The spouse (309) and lover (306) paths also need the actor's own field 2 to be
				// zero; the crush (312) path does not.
				bool canMarry = int.Parse(DateFile.instance.GetActorDate(actorId, 2, false)) == 0;
				if (canMarry && spouses.Count > 0 && UnityEngine.Random.Range(0, 100) < 80)
				{
					int spouseId = spouses[UnityEngine.Random.Range(0, spouses.Count)];
					if (spouseId == mianActorId)
					{
						this.aiTrunEvents.Add(new int[]
						{
							234,
							partId,
							placeId,
							actorId
						});
					}
					this.AiMoodChange(actorId, UnityEngine.Random.Range(-10, 11));
					this.AiMoodChange(spouseId, UnityEngine.Random.Range(-10, 11));
					DateFile.instance.ChangeActorFeature(actorId, 4001, 4002);
					DateFile.instance.ChangeActorFeature(spouseId, 4001, 4002);
					if (sex != int.Parse(DateFile.instance.GetActorDate(spouseId, 14, false)))
					{
						// The actor with field 14 = 1 is passed as father. AISetChildren itself
						// returns early unless the mother's field 14 is 2.
						this.AISetChildren((sex == 1) ? actorId : spouseId, (sex == 1) ? spouseId : actorId, 1, 1);
					}
					this.AICantMove(actorId);
					this.AICantMove(spouseId);
				}
				else if (canMarry && lovers.Count > 0 && UnityEngine.Random.Range(0, 100) < int.Parse(DateFile.instance.goodnessDate[actorGoodness][24]))
				{
					int loverId = lovers[UnityEngine.Random.Range(0, lovers.Count)];
					if (loverId == mianActorId)
					{
						this.aiTrunEvents.Add(new int[]
						{
							234,
							partId,
							placeId,
							actorId
						});
					}
					this.AiMoodChange(actorId, UnityEngine.Random.Range(-10, 11));
					this.AiMoodChange(loverId, UnityEngine.Random.Range(-10, 11));
					DateFile.instance.ChangeActorFeature(actorId, 4001, 4002);
					DateFile.instance.ChangeActorFeature(loverId, 4001, 4002);
					if (sex != int.Parse(DateFile.instance.GetActorDate(loverId, 14, false)))
					{
						this.AISetChildren((sex == 1) ? actorId : loverId, (sex == 1) ? loverId : actorId, 1, 1);
					}
					this.AICantMove(actorId);
					this.AICantMove(loverId);
				}
				else if (crushes.Count > 0 && UnityEngine.Random.Range(0, 100) < int.Parse(DateFile.instance.goodnessDate[actorGoodness][25]))
				{
					int crushId = crushes[UnityEngine.Random.Range(0, crushes.Count)];
					// If the crush is the main actor, or the actor's field 993 is below the
					// crush's plus 5000, the crush marks the actor 401 and nothing more. Otherwise
					// both move from feature 4001 to 4002 and may have a child; the crush marks
					// the actor 402 always if the feeling was one-sided, or on 50% if mutual.
					if (crushId == mianActorId || battleValue < int.Parse(DateFile.instance.GetActorDate(crushId, 993, false)) + 5000)
					{
						if (crushId == mianActorId)
						{
							this.aiTrunEvents.Add(new int[]
							{
								233,
								partId,
								placeId,
								actorId
							});
						}
						DateFile.instance.AddSocial(crushId, actorId, 401);
						this.AiMoodChange(actorId, int.Parse(DateFile.instance.goodnessDate[DateFile.instance.GetActorGoodness(actorId)][102]));
						this.AISetMassage(99, actorId, partId, placeId, new int[1], crushId, true);
					}
					else
					{
						this.AiMoodChange(actorId, int.Parse(DateFile.instance.goodnessDate[DateFile.instance.GetActorGoodness(actorId)][102]) * 10);
						if (DateFile.instance.GetActorSocial(crushId, 312, false, false).Contains(actorId))
						{
							this.AiMoodChange(crushId, UnityEngine.Random.Range(-10, 11));
							if (UnityEngine.Random.Range(0, 100) < 50)
							{
								DateFile.instance.AddSocial(crushId, actorId, 402);
							}
							this.AISetMassage(97, crushId, partId, placeId, new int[1], actorId, true);
						}
						else
						{
							this.AiMoodChange(crushId, -50);
							DateFile.instance.AddSocial(crushId, actorId, 402);
							this.AISetMassage(96, crushId, partId, placeId, new int[1], actorId, true);
						}
						DateFile.instance.ChangeActorFeature(actorId, 4001, 4002);
						DateFile.instance.ChangeActorFeature(crushId, 4001, 4002);
						if (sex != int.Parse(DateFile.instance.GetActorDate(crushId, 14, false)))
						{
							// Here the set flags are 1 only for the actor's side, unlike the 1, 1
							// used for spouses and lovers.
							this.AISetChildren((sex == 1) ? actorId : crushId, (sex == 1) ? crushId : actorId, (sex == 1) ? 0 : 1, (sex == 1) ? 1 : 0);
						}
					}
					this.AICantMove(actorId);
					this.AICantMove(crushId);
				}
			}
		}
		// Non-family upkeep: money (resource 5) is topped up by a tenth of the gang base whenever
		// it is under ten times that base.
		if (!isFamily)
		{
			if (resources[5] < gangResourceBase * 10)
			{
				UIDate.instance.ChangeResource(actorId, 5, gangResourceBase / 10, true);
			}
			// 75% of turns are work. Otherwise there is a small chance of a resource windfall or
			// loss, queued for DoPeopleTrunChange.
			if (UnityEngine.Random.Range(0, 100) < 75)
			{
				int workTyp = (resourceTyp == 2 && UnityEngine.Random.Range(0, 100) < 50) || (resourceTyp == 4 && int.Parse(DateFile.instance.GetGangDate(gangId, 1)) != 0) ? (resourceTyp + 100) : resourceTyp;
				int workSkill = int.Parse(DateFile.instance.aiShopingDate[workTyp][4]);
				int workChance = (workSkill != 0) ? ((int.Parse(DateFile.instance.GetActorDate(actorId, workSkill, true)) - 30) * 150 / 100) : int.Parse(DateFile.instance.aiShopingDate[workTyp][5]);
				if (UnityEngine.Random.Range(0, 100) < workChance + actorResources[2])
				{
					string[] gangWorkRates = DateFile.instance.presetGangGroupDateValue[gangValueId][711].Split(new char[]
					{
						'|'
					});
					// Yield is base / 100 * (100 + rate / 5) / 100, where rate comes from the '|'
					// list in gang field 711. Example: base 5000 and rate 50 give 50 * 110 / 100 =
					// 55; a base under 100 yields 0 and the work is skipped.
					int workGet = gangResourceBase / 100 * (100 + int.Parse(gangWorkRates[resourceTyp]) / 5) / 100;
					if (workGet > 0)
					{
						UIDate.instance.ChangeResource(actorId, resourceTyp, workGet, true);
						// Except for resource 6, work may also find an item through
						// GetTimeWorkItem on a roll under 25 plus actorResources[2]; an item at
						// level 8 or above also raises event 201.
						if (resourceTyp != 6 && UnityEngine.Random.Range(0, 100) < 25 + actorResources[2])
						{
							int workItemId = WorldMapSystem.instance.GetTimeWorkItem(actorId, partId, placeId, resourceTyp, -1, true, false);
							if (workItemId != 0)
							{
								if (int.Parse(DateFile.instance.GetItemDate(workItemId, 8, true)) >= 8)
								{
									this.aiTrunEvents.Add(new int[]
									{
										201,
										partId,
										placeId,
										actorId,
										int.Parse(DateFile.instance.GetItemDate(workItemId, 999, true))
									});
									this.AISetMassage(8, actorId, partId, placeId, new int[]
									{
										resourceTyp,
										int.Parse(DateFile.instance.GetItemDate(workItemId, 999, true))
									}, -1, true);
								}
								else
								{
									this.AISetMassage(59, actorId, partId, placeId, new int[]
									{
										resourceTyp,
										int.Parse(DateFile.instance.GetItemDate(workItemId, 999, true))
									}, -1, true);
								}
								this.AiMoodChange(actorId, int.Parse(DateFile.instance.GetItemDate(workItemId, 103, true)));
							}
						}
						int placeCost = 0;
						// Working drains the place: map field 89 = 0 costs 30, 4 costs 20, 5 costs
						// 10, and any other value costs nothing.
						switch (int.Parse(DateFile.instance.GetNewMapDate(partId, placeId, 89)))
						{
						case 0:
							placeCost = 30;
							break;
						case 4:
							placeCost = 20;
							break;
						case 5:
							placeCost = 10;
							break;
						}
						if (placeCost > 0)
						{
							UIDate.instance.ChangePlaceResource(true, -placeCost, partId, placeId, resourceTyp, false);
						}
					}
				}
				else if (UnityEngine.Random.Range(0, 100) < int.Parse(DateFile.instance.goodnessDate[actorGoodness][23]) && mianActorHere)
				{
					// When work fails, the actor may ask the main actor for resources. Request
					// size is 100 + (10 - gangLevelAbs)^2 * 15..30, tripled for money. Example:
					// gangLevelAbs 7 and a roll of 20 give 100 + 180 = 280, or 840 for resource 5;
					// the request is only made if the main actor holds that much.
					int levelGap = 10 - gangLevelAbs;
					int askSize = 100 + levelGap * levelGap * UnityEngine.Random.Range(15, 31);
					if (resourceTyp == 5)
					{
						askSize *= 3;
					}
					if (ActorMenu.instance.ActorResource(mianActorId)[resourceTyp] >= askSize)
					{
						this.AISetEvent(9, new int[]
						{
							0,
							actorId,
							209,
							actorId,
							resourceTyp,
							askSize
						});
						this.AICantMove(actorId);
					}
				}
			}
			else if (UnityEngine.Random.Range(0, 100) < 50 && UnityEngine.Random.Range(0, 100) < 5 + actorResources[6] / 10)
			{
				// A windfall needs a 50% roll and one under 5 + actorResources[6] / 10; otherwise
				// a loss happens on a roll under 5 - actorResources[6] / 10. Both are sized later
				// with ResourceSize 10..20.
				this.getRActorId.Add(new int[]
				{
					actorId,
					resourceTyp,
					partId,
					placeId
				});
			}
			else if (UnityEngine.Random.Range(0, 100) < 5 - actorResources[6] / 10)
			{
				this.loseRActorId.Add(new int[]
				{
					actorId,
					resourceTyp,
					partId,
					placeId
				});
			}
			// Away means not at the gang's home part and place.
			bool isAway = partId != gangPartId || placeId != gangPlaceId;
			// Gang 16 members who are away while ActorIsWorking returns something, and anyone with
			// life entry 709 (cleared here), head straight home.
			bool needBack = gangId == 16 && isAway && DateFile.instance.ActorIsWorking(actorId) != null;
			if (DateFile.instance.HaveLifeDate(actorId, 709))
			{
				needBack = true;
				DateFile.instance.SetMoveToActor(actorId, -1, 709);
			}
			if (needBack)
			{
				// The actor is kept out of this pass's player events and unpinned, so the move
				// home is applied unless a later actor in the pass pins it again.
				this.cantDoEventActor.Add(actorId);
				this.cantMoveActor.Remove(actorId);
				this.AIMoveToActor(actorId, partId, placeId, gangPartId, gangPlaceId, 0, 0, 0);
			}
			else if (isAdult)
			{
				// Only adults pursue the goals below; children do nothing more this turn.
				bool needRest = false;
				// AINeedBack is checked for types 0..3, and any true result while away sends the
				// actor home.
				for (int i = 0; i < 4; i++)
				{
					if (this.AINeedBack(actorId, i))
					{
						needRest = true;
						break;
					}
				}
				if (needRest && isAway)
				{
					this.AIMoveToActor(actorId, partId, placeId, gangPartId, gangPlaceId, 0, 0, 0);
				}
				else if (DateFile.instance.HaveLifeDate(actorId, 708))
				{
					// Life entry 708 holds part (0), place (1), an actor (2) and a counter (3). It
					// is dropped if that actor is missing or has a positive field 26, and dropped
					// with event 245 if the main actor's favor level from GetActorFavor is under
					// 3.
					int lifeTyp = 708;
					int lifeActorId = DateFile.instance.GetLifeDate(actorId, lifeTyp, 2);
					if (lifeActorId <= 0 || int.Parse(DateFile.instance.GetActorDate(lifeActorId, 26, false)) > 0)
					{
						DateFile.instance.actorLife[actorId].Remove(lifeTyp);
					}
					else if (DateFile.instance.GetActorFavor(false, mianActorId, actorId, true, false) < 3)
					{
						DateFile.instance.actorLife[actorId].Remove(lifeTyp);
						this.aiTrunEvents.Add(new int[]
						{
							245,
							partId,
							placeId,
							actorId
						});
					}
					else
					{
						int targetPartId = DateFile.instance.GetLifeDate(actorId, lifeTyp, 0);
						int targetPlaceId = DateFile.instance.GetLifeDate(actorId, lifeTyp, 1);
						if (partId == targetPartId && placeId == targetPlaceId)
						{
							// At the target place the counter drops by one each turn. Below 0 the
							// entry ends with favor -6000 and event 244; otherwise event 243 is
							// raised again.
							DateFile.instance.actorLife[actorId][lifeTyp][3]--;
							if (DateFile.instance.actorLife[actorId][lifeTyp][3] < 0)
							{
								DateFile.instance.actorLife[actorId].Remove(lifeTyp);
								DateFile.instance.ChangeFavor(actorId, -6000, true, true);
								this.aiTrunEvents.Add(new int[]
								{
									244,
									partId,
									placeId,
									actorId
								});
							}
							else
							{
								this.aiTrunEvents.Add(new int[]
								{
									243,
									partId,
									placeId,
									actorId
								});
							}
						}
						else
						{
							this.AIMoveToActor(actorId, partId, placeId, targetPartId, targetPlaceId, 25, 0, 0);
						}
					}
				}
				else if (DateFile.instance.HaveLifeDate(actorId, 704))
				{
					int lifeTyp = 704;
					// Life entry 704 is a goal to join another actor's gang; it ends if that actor
					// is missing or has a positive field 26.
					int joinId = DateFile.instance.GetLifeDate(actorId, lifeTyp, 0);
					if (joinId <= 0 || int.Parse(DateFile.instance.GetActorDate(joinId, 26, false)) > 0)
					{
						DateFile.instance.SetMoveToActor(actorId, -1, lifeTyp);
					}
					else
					{
						List<int> joinPlace = new List<int>(DateFile.instance.GetActorAtPlace(joinId));
						if (partId == joinPlace[0] && placeId == joinPlace[1])
						{
							// Join chance is field 15 / 90 plus fame / 10, ±20 by goodness, +10
							// for a friend, -35 for a hated actor, plus the sum of fields 501..516
							// / 40 and of 601..614 / 35, minus 10 per member over the gang's
							// limit. It is floored at 10%.
							int joinChance = 0;
							joinChance += int.Parse(DateFile.instance.GetActorDate(actorId, 15, true)) / 90;
							joinChance += DateFile.instance.GetActorFame(actorId) / 10;
							int joinGoodness = DateFile.instance.GetActorGoodness(joinId);
							if (actorGoodness == joinGoodness)
							{
								joinChance += 20;
							}
							else if ((actorGoodness == 1 || actorGoodness == 2) && (joinGoodness == 3 || joinGoodness == 4))
							{
								joinChance -= 20;
							}
							else if ((joinGoodness == 1 || joinGoodness == 2) && (actorGoodness == 3 || actorGoodness == 4))
							{
								joinChance -= 20;
							}
							if (friendActors.Contains(joinId))
							{
								joinChance += 10;
							}
							if (hatedActors.Contains(joinId))
							{
								joinChance -= 35;
							}
							int attrSum = 0;
							for (int i = 0; i < 16; i++)
							{
								attrSum += int.Parse(DateFile.instance.GetActorDate(actorId, 501 + i, true));
							}
							int skillSum = 0;
							for (int j = 0; j < 14; j++)
							{
								skillSum += int.Parse(DateFile.instance.GetActorDate(actorId, 601 + j, true));
							}
							joinChance += attrSum / 40 + skillSum / 35;
							int targetGangId = int.Parse(DateFile.instance.GetActorDate(joinId, 19, false));
							// The limit is column 1 of the target gang's level-9 row; 12 members
							// against a limit of 10 subtract 20.
							int gangMax = int.Parse(DateFile.instance.presetGangGroupDateValue[DateFile.instance.GetGangValueId(targetGangId, 9)][1]);
							int gangCount = DateFile.instance.GetGangActor(targetGangId, 9).Count;
							if (gangCount > gangMax)
							{
								joinChance -= (gangCount - gangMax) * 10;
							}
							if (UnityEngine.Random.Range(0, 100) < Mathf.Max(joinChance, 10))
							{
								if (targetGangId != gangId)
								{
									// A successful join into a different gang moves the actor in
									// at level 9.
									this.AIChangeGong(actorId, gangId, actorGangLevel, targetGangId, 9);
								}
								this.AiMoodChange(actorId, 10);
								this.AiMoodChange(joinId, 10);
								this.AISetMassage(47, actorId, partId, placeId, new int[1], joinId, true);
							}
							else
							{
								this.AiMoodChange(actorId, -1);
								this.AISetMassage(93, actorId, partId, placeId, new int[1], joinId, true);
							}
							DateFile.instance.SetMoveToActor(actorId, -1, lifeTyp);
						}
						else
						{
							// While travelling, element 2 of a life entry with at least three
							// values counts turns. At 10 the goal is dropped and the method
							// returns.
							if (DateFile.instance.actorLife[actorId][lifeTyp].Count >= 3)
							{
								DateFile.instance.actorLife[actorId][lifeTyp][2]++;
								if (DateFile.instance.actorLife[actorId][lifeTyp][2] >= 10)
								{
									DateFile.instance.SetMoveToActor(actorId, -1, lifeTyp);
									return;
								}
							}
							this.AIMoveToActor(actorId, partId, placeId, joinPlace[0], joinPlace[1], 25, 0, 0);
						}
					}
				}
				else if (DateFile.instance.HaveLifeDate(actorId, 701))
				{
					// Life entry 701 names an enemy. The goal ends if the enemy is missing or has
					// a positive field 26, or if the actor's Hp or Sp reaches 40% of its maximum.
					int lifeTyp = 701;
					int enemyId = DateFile.instance.GetLifeDate(actorId, lifeTyp, 0);
					if (enemyId <= 0 || int.Parse(DateFile.instance.GetActorDate(enemyId, 26, false)) > 0 || ActorMenu.instance.Hp(actorId, false) >= ActorMenu.instance.MaxHp(actorId) * 40 / 100 || ActorMenu.instance.Sp(actorId, false) >= ActorMenu.instance.MaxSp(actorId) * 40 / 100)
					{
						DateFile.instance.SetMoveToActor(actorId, -1, lifeTyp);
					}
					else
					{
						List<int> enemyPlace = new List<int>(DateFile.instance.GetActorAtPlace(enemyId));
						if (partId == enemyPlace[0] && placeId == enemyPlace[1])
						{
							// On arrival the attack happens on a roll under 50 plus
							// actorResources[3]; the entry is re-set through SetMoveToActor
							// whether or not it attacks.
							if (UnityEngine.Random.Range(0, 100) < 50 + actorResources[3])
							{
								// enemyFriends collects the enemy's social partners (301..312)
								// except the main actor and the actor itself.
								List<int> enemyFriends = new List<int>();
								for (int i = 0; i < 12; i++)
								{
									if (DateFile.instance.HaveLifeDate(enemyId, 301 + i))
									{
										List<int> enemySocialList = new List<int>(DateFile.instance.GetActorSocial(enemyId, 301 + i, false, false));
										for (int j = 0; j < enemySocialList.Count; j++)
										{
											int socialId = enemySocialList[j];
											if (socialId != mianActorId && socialId != actorId)
											{
												enemyFriends.Add(socialId);
											}
										}
									}
								}
								List<int> helpers = new List<int>
								{
									actorId
								};
								List<int> enemyHelpers = new List<int>();
								enemyHelpers.Add(enemyId);
								// Each adult here except the main actor picks a side. A friend
								// joins the actor unless it is also the enemy's friend and passes
								// goodness column 12; then a column 13 roll moves it to the
								// enemy's side (column 14 adds 401, or 402 if already 401), and
								// failing that it joins neither. Non-friends who are the enemy's
								// friends join the enemy.
								for (int i = 0; i < otherActors.Count; i++)
								{
									int otherId = otherActors[i];
									if (int.Parse(DateFile.instance.GetActorDate(otherId, 11, false)) > 14)
									{
										if (otherId != mianActorId)
										{
											if (friendActors.Contains(otherId))
											{
												if (enemyFriends.Contains(otherId) && UnityEngine.Random.Range(0, 100) < int.Parse(DateFile.instance.goodnessDate[actorGoodness][12]))
												{
													this.AiMoodChange(actorId, -1);
													this.AiMoodChange(otherId, int.Parse(DateFile.instance.goodnessDate[DateFile.instance.GetActorGoodness(otherId)][102]));
													if (UnityEngine.Random.Range(0, 100) < int.Parse(DateFile.instance.goodnessDate[actorGoodness][13]))
													{
														this.AiMoodChange(actorId, -2);
														this.AiMoodChange(otherId, int.Parse(DateFile.instance.goodnessDate[DateFile.instance.GetActorGoodness(otherId)][102]));
														this.AISetMassage(29, actorId, partId, placeId, new int[]
														{
															enemyId,
															0
														}, otherId, true);
														if (UnityEngine.Random.Range(0, 100) < int.Parse(DateFile.instance.goodnessDate[actorGoodness][14]))
														{
															if (DateFile.instance.GetActorSocial(actorId, 401, false, false).Contains(otherId))
															{
																DateFile.instance.AddSocial(actorId, otherId, 402);
																this.AISetMassage(39, actorId, partId, placeId, new int[1], otherId, true);
															}
															else
															{
																DateFile.instance.AddSocial(actorId, otherId, 401);
																this.AISetMassage(30, actorId, partId, placeId, new int[1], otherId, true);
															}
														}
														enemyHelpers.Add(otherId);
													}
												}
												else
												{
													helpers.Add(otherId);
												}
											}
											else if (enemyFriends.Contains(otherId) && !enemyHelpers.Contains(otherId))
											{
												enemyHelpers.Add(otherId);
											}
										}
									}
								}
								// Against the main actor every helper, including the actor, is
								// queued for player battle 102; otherwise DoAIBattle runs with
								// equal power multipliers.
								if (enemyId == mianActorId)
								{
									for (int i = 0; i < helpers.Count; i++)
									{
										this.AIBattleToPlayer(helpers[i], 102);
									}
								}
								else
								{
									this.DoAIBattle(actorId, enemyId, partId, placeId, helpers, enemyHelpers, 1, 1);
								}
							}
							DateFile.instance.SetMoveToActor(actorId, enemyId, lifeTyp);
						}
						else
						{
							if (DateFile.instance.actorLife[actorId][lifeTyp].Count >= 3)
							{
								DateFile.instance.actorLife[actorId][lifeTyp][2]++;
								if (DateFile.instance.actorLife[actorId][lifeTyp][2] >= 10)
								{
									DateFile.instance.SetMoveToActor(actorId, -1, lifeTyp);
									return;
								}
							}
							this.AIMoveToActor(actorId, partId, placeId, enemyPlace[0], enemyPlace[1], 25, 0, 0);
						}
					}
				}
				else if (DateFile.instance.HaveLifeDate(actorId, 703))
				{
					int lifeTyp = 703;
					// Life entry 703 is a goal to help someone, with the same end conditions as
					// 701.
					int helpId = DateFile.instance.GetLifeDate(actorId, lifeTyp, 0);
					if (helpId <= 0 || int.Parse(DateFile.instance.GetActorDate(helpId, 26, false)) > 0 || ActorMenu.instance.Hp(actorId, false) >= ActorMenu.instance.MaxHp(actorId) * 40 / 100 || ActorMenu.instance.Sp(actorId, false) >= ActorMenu.instance.MaxSp(actorId) * 40 / 100)
					{
						DateFile.instance.SetMoveToActor(actorId, -1, lifeTyp);
					}
					else
					{
						List<int> helpPlace = new List<int>(DateFile.instance.GetActorAtPlace(helpId));
						// inBattle is true when someone at the target's place has a 701 link to or
						// from the target.
						bool inBattle = false;
						List<int> placeActors = new List<int>(DateFile.instance.HaveActor(helpPlace[0], helpPlace[1], true, false, false, false));
						for (int i = 0; i < placeActors.Count; i++)
						{
							int placeActorId = placeActors[i];
							if (DateFile.instance.GetLifeDate(placeActorId, 701, 0) == helpId || DateFile.instance.GetLifeDate(helpId, 701, 0) == placeActorId)
							{
								inBattle = true;
								break;
							}
						}
						if (partId == helpPlace[0] && placeId == helpPlace[1])
						{
							// On arrival the entry is only re-set when no fight is going on there;
							// during a fight nothing changes this turn.
							if (!inBattle)
							{
								DateFile.instance.SetMoveToActor(actorId, helpId, lifeTyp);
							}
						}
						else
						{
							if (DateFile.instance.actorLife[actorId][lifeTyp].Count >= 3)
							{
								DateFile.instance.actorLife[actorId][lifeTyp][2]++;
								if (DateFile.instance.actorLife[actorId][lifeTyp][2] >= 10)
								{
									DateFile.instance.SetMoveToActor(actorId, -1, lifeTyp);
									return;
								}
							}
							this.AIMoveToActor(actorId, partId, placeId, helpPlace[0], helpPlace[1], 25, 0, 0);
						}
					}
				}
				else if (DateFile.instance.HaveLifeDate(actorId, 705))
				{
					int lifeTyp = 705;
					// Life entry 705 is a goal to court someone. It ends if that actor is missing
					// or has a positive field 26.
					int loveId = DateFile.instance.GetLifeDate(actorId, lifeTyp, 0);
					if (loveId <= 0 || int.Parse(DateFile.instance.GetActorDate(loveId, 26, false)) > 0)
					{
						DateFile.instance.SetMoveToActor(actorId, -1, lifeTyp);
					}
					else
					{
						List<int> lovePlace = new List<int>(DateFile.instance.GetActorAtPlace(loveId));
						if (partId == lovePlace[0] && placeId == lovePlace[1])
						{
							// On arrival, unless the target is the main actor, the target returns
							// a 312 bond on a roll under AIGetLove(target, actor) and the goal
							// ends; otherwise the goal stays set.
							if (loveId != mianActorId && UnityEngine.Random.Range(0, 100) < this.AIGetLove(loveId, actorId))
							{
								DateFile.instance.AddSocial(loveId, actorId, 312);
								this.AISetMassage(89, actorId, partId, placeId, new int[1], loveId, true);
								this.AiMoodChange(actorId, 10);
								this.AiMoodChange(loveId, 10);
								DateFile.instance.SetMoveToActor(actorId, -1, lifeTyp);
							}
							else
							{
								this.AiMoodChange(actorId, -1);
								this.AISetMassage(90, actorId, partId, placeId, new int[1], loveId, true);
								DateFile.instance.SetMoveToActor(actorId, loveId, lifeTyp);
							}
						}
						else
						{
							if (DateFile.instance.actorLife[actorId][lifeTyp].Count >= 3)
							{
								DateFile.instance.actorLife[actorId][lifeTyp][2]++;
								if (DateFile.instance.actorLife[actorId][lifeTyp][2] >= 10)
								{
									DateFile.instance.SetMoveToActor(actorId, -1, lifeTyp);
									return;
								}
							}
							this.AIMoveToActor(actorId, partId, placeId, lovePlace[0], lovePlace[1], 25, 0, 0);
						}
					}
				}
				else if (DateFile.instance.HaveLifeDate(actorId, 702))
				{
					int lifeTyp = 702;
					// Life entry 702 is a visit: on arrival the entry is re-set; otherwise the
					// actor keeps travelling.
					int visitId = DateFile.instance.GetLifeDate(actorId, lifeTyp, 0);
					if (visitId <= 0 || int.Parse(DateFile.instance.GetActorDate(visitId, 26, false)) > 0)
					{
						DateFile.instance.SetMoveToActor(actorId, -1, lifeTyp);
					}
					else
					{
						List<int> visitPlace = new List<int>(DateFile.instance.GetActorAtPlace(visitId));
						if (partId == visitPlace[0] && placeId == visitPlace[1])
						{
							DateFile.instance.SetMoveToActor(actorId, visitId, lifeTyp);
						}
						else
						{
							if (DateFile.instance.actorLife[actorId][lifeTyp].Count >= 3)
							{
								DateFile.instance.actorLife[actorId][lifeTyp][2]++;
								if (DateFile.instance.actorLife[actorId][lifeTyp][2] >= 10)
								{
									DateFile.instance.SetMoveToActor(actorId, -1, lifeTyp);
									return;
								}
							}
							this.AIMoveToActor(actorId, partId, placeId, visitPlace[0], visitPlace[1], 25, 0, 0);
						}
					}
				}
				else
				{
					// Without the goals above, a 706 grave visit or a 707 follow goal takes the
					// whole turn; otherwise the actor may choose a new goal.
					if (DateFile.instance.HaveLifeDate(actorId, 706))
					{
						int lifeTyp = 706;
						int graveId = DateFile.instance.GetLifeDate(actorId, lifeTyp, 0);
						if (graveId > 0)
						{
							List<int> gravePlace = new List<int>(DateFile.instance.GetActorAtPlace(graveId));
							if (partId == gravePlace[0] && placeId == gravePlace[1])
							{
								DateFile.instance.SetMoveToActor(actorId, graveId, lifeTyp);
								return;
							}
							this.AIMoveToActor(actorId, partId, placeId, gravePlace[0], gravePlace[1], 25, 0, 0);
							return;
						}
					}
					if (DateFile.instance.HaveLifeDate(actorId, 707))
					{
						int followTyp = 707;
						int followId = DateFile.instance.GetLifeDate(actorId, followTyp, 0);
						if (followId <= 0 || int.Parse(DateFile.instance.GetActorDate(followId, 26, false)) > 0)
						{
							DateFile.instance.SetMoveToActor(actorId, -1, followTyp);
							return;
						}
						List<int> followPlace = new List<int>(DateFile.instance.GetActorAtPlace(followId));
						if (partId != followPlace[0] || placeId != followPlace[1])
						{
							// Following uses randToPlace 0 and passes the followed actor, so
							// DoPeopleTrunChange calls SetMoveToActor with type 0 after the move.
							this.AIMoveToActor(actorId, partId, placeId, followPlace[0], followPlace[1], 0, 0, followId);
							return;
						}
					}
					// Half the time the actor looks for a new goal. For gangs with field 201 = 0
					// each goal is rolled out of 1000 instead of 100, which makes every goal ten
					// times rarer.
					bool wantMove = UnityEngine.Random.Range(0, 100) < 50;
					int gangTravel = int.Parse(DateFile.instance.presetGangGroupDateValue[gangValueId][201]);
					if (wantMove)
					{
						int chanceMax = (gangTravel != 0) ? 100 : 1000;
						if (gangTyp != 1 && !DateFile.instance.GetActorSocial(actorId, 305, false, false).Contains(mianActorId))
						{
							// Recruitment applies to gangs not of type 1 and actors without a 305
							// link to the main actor. The chance is 5 per 401 enemy plus 10 per
							// 402 enemy plus gang field 811. The target gang is actor field 9,
							// used only if it is below its level-9 limit and has a level-1 actor
							// with field 20 of 0 or more.
							int joinGangChance = DateFile.instance.GetActorSocial(actorId, 401, false, false).Count * 5 + DateFile.instance.GetActorSocial(actorId, 402, false, false).Count * 10 + int.Parse(DateFile.instance.presetGangGroupDateValue[gangValueId][811]);
							if (UnityEngine.Random.Range(0, chanceMax) < joinGangChance)
							{
								int gangLeaderId = 0;
								int wantGangId = int.Parse(DateFile.instance.GetActorDate(actorId, 9, false));
								if (wantGangId > 0 && DateFile.instance.GetGangActor(wantGangId, 9).Count < int.Parse(DateFile.instance.presetGangGroupDateValue[DateFile.instance.GetGangValueId(wantGangId, 9)][1]))
								{
									List<int> gangLeaders = new List<int>(DateFile.instance.GetGangActor(wantGangId, 1));
									for (int i = 0; i < gangLeaders.Count; i++)
									{
										int leaderId = gangLeaders[i];
										if (int.Parse(DateFile.instance.GetActorDate(leaderId, 20, false)) >= 0)
										{
											gangLeaderId = leaderId;
											break;
										}
									}
								}
								if (gangLeaderId > 0)
								{
									List<int> leaderPlace = new List<int>(DateFile.instance.GetActorAtPlace(gangLeaderId));
									this.AIMoveToActor(actorId, partId, placeId, leaderPlace[0], leaderPlace[1], 25, 0, 0);
									DateFile.instance.SetMoveToActor(actorId, gangLeaderId, 704);
									this.AISetMassage(55, actorId, partId, placeId, new int[1], gangLeaderId, true);
									return;
								}
							}
						}
						// Revenge on goodness column 7 targets a random 402 enemy if any,
						// otherwise a 401 enemy. It is abandoned if that enemy's field 993 exceeds
						// the actor's plus actorResources[3] * 100.
						if (UnityEngine.Random.Range(0, chanceMax) < int.Parse(DateFile.instance.goodnessDate[actorGoodness][7]))
						{
							int revengeId = 0;
							List<int> bigEnemies = new List<int>(DateFile.instance.GetActorSocial(actorId, 402, false, false));
							List<int> smallEnemies = new List<int>(DateFile.instance.GetActorSocial(actorId, 401, false, false));
							if (bigEnemies.Count > 0)
							{
								revengeId = bigEnemies[UnityEngine.Random.Range(0, bigEnemies.Count)];
								if (battleValue + actorResources[3] * 100 < int.Parse(DateFile.instance.GetActorDate(revengeId, 993, false)))
								{
									revengeId = 0;
								}
							}
							else if (smallEnemies.Count > 0)
							{
								revengeId = smallEnemies[UnityEngine.Random.Range(0, smallEnemies.Count)];
								if (battleValue + actorResources[3] * 100 < int.Parse(DateFile.instance.GetActorDate(revengeId, 993, false)))
								{
									revengeId = 0;
								}
							}
							if (revengeId > 0)
							{
								List<int> revengePlace = new List<int>(DateFile.instance.GetActorAtPlace(revengeId));
								this.AIMoveToActor(actorId, partId, placeId, revengePlace[0], revengePlace[1], 25, 0, 0);
								DateFile.instance.SetMoveToActor(actorId, revengeId, 701);
								this.AISetMassage(53, actorId, partId, placeId, new int[1], revengeId, true);
								return;
							}
						}
						// Helping, on goodness column 10 plus actorResources[3], targets social
						// partners caught in a 701 fight at their place. When both fighters are
						// social partners, a roll of at least 50 - actorResources[5] is still
						// needed. A partner in several fights is added several times and so is
						// picked more often.
						if (UnityEngine.Random.Range(0, chanceMax) < int.Parse(DateFile.instance.goodnessDate[actorGoodness][10]) + actorResources[3])
						{
							int helpTargetId = 0;
							if (socialActors.Count > 0)
							{
								List<int> helpTargets = new List<int>();
								for (int i = 0; i < socialActors.Count; i++)
								{
									int socialActorId = socialActors[i];
									List<int> socialPlace = new List<int>(DateFile.instance.GetActorAtPlace(socialActorId));
									List<int> socialPlaceActors = new List<int>(DateFile.instance.HaveActor(socialPlace[0], socialPlace[1], true, false, false, false));
									for (int j = 0; j < socialPlaceActors.Count; j++)
									{
										int fighterId = socialPlaceActors[j];
										if (DateFile.instance.GetLifeDate(fighterId, 701, 0) == socialActorId || DateFile.instance.GetLifeDate(socialActorId, 701, 0) == fighterId)
										{
											if (fighterId == socialActorId || !socialActors.Contains(fighterId) || !socialActors.Contains(socialActorId) || UnityEngine.Random.Range(0, 100) >= 50 - actorResources[5])
											{
												helpTargets.Add(socialActorId);
											}
										}
									}
								}
								if (helpTargets.Count > 0)
								{
									helpTargetId = helpTargets[UnityEngine.Random.Range(0, helpTargets.Count)];
								}
							}
							if (helpTargetId > 0)
							{
								List<int> helpTargetPlace = new List<int>(DateFile.instance.GetActorAtPlace(helpTargetId));
								this.AIMoveToActor(actorId, partId, placeId, helpTargetPlace[0], helpTargetPlace[1], 25, 0, 0);
								DateFile.instance.SetMoveToActor(actorId, helpTargetId, 703);
								this.AISetMassage(54, actorId, partId, placeId, new int[1], helpTargetId, true);
								return;
							}
						}
						// On goodness column 18 the actor heads for a random 312 bond.
						if (UnityEngine.Random.Range(0, chanceMax) < int.Parse(DateFile.instance.goodnessDate[actorGoodness][18]))
						{
							int crushTargetId = 0;
							if (DateFile.instance.HaveLifeDate(actorId, 312))
							{
								List<int> crushList = new List<int>(DateFile.instance.GetActorSocial(actorId, 312, false, false));
								if (crushList.Count > 0)
								{
									crushTargetId = crushList[UnityEngine.Random.Range(0, crushList.Count)];
								}
							}
							if (crushTargetId > 0)
							{
								List<int> crushPlace = new List<int>(DateFile.instance.GetActorAtPlace(crushTargetId));
								this.AIMoveToActor(actorId, partId, placeId, crushPlace[0], crushPlace[1], 25, 0, 0);
								DateFile.instance.SetMoveToActor(actorId, crushTargetId, 705);
								this.AISetMassage(56, actorId, partId, placeId, new int[1], crushTargetId, true);
								return;
							}
						}
						// Visits use goodness column 8 minus 10 and target a random social
						// partner.
						if (UnityEngine.Random.Range(0, chanceMax) < int.Parse(DateFile.instance.goodnessDate[actorGoodness][8]) - 10)
						{
							int visitTargetId = 0;
							if (socialActors.Count > 0)
							{
								visitTargetId = socialActors[UnityEngine.Random.Range(0, socialActors.Count)];
							}
							if (visitTargetId > 0)
							{
								List<int> visitTargetPlace = new List<int>(DateFile.instance.GetActorAtPlace(visitTargetId));
								this.AIMoveToActor(actorId, partId, placeId, visitTargetPlace[0], visitTargetPlace[1], 25, 0, 0);
								DateFile.instance.SetMoveToActor(actorId, visitTargetId, 702);
								this.AISetMassage(58, actorId, partId, placeId, new int[1], visitTargetId, true);
								return;
							}
						}
						// Grave visits use goodness column 8 and pick a dead social partner:
						// GetActorSocial with its third argument true, filtered by a positive
						// field 26.
						if (UnityEngine.Random.Range(0, chanceMax) < int.Parse(DateFile.instance.goodnessDate[actorGoodness][8]))
						{
							int graveTargetId = 0;
							List<int> deadSocials = new List<int>();
							for (int i = 0; i < 12; i++)
							{
								if (DateFile.instance.HaveLifeDate(actorId, 301 + i))
								{
									List<int> socials = new List<int>(DateFile.instance.GetActorSocial(actorId, 301 + i, true, false));
									for (int j = 0; j < socials.Count; j++)
									{
										if (int.Parse(DateFile.instance.GetActorDate(socials[j], 26, false)) > 0)
										{
											deadSocials.Add(socials[j]);
										}
									}
								}
							}
							if (deadSocials.Count > 0)
							{
								graveTargetId = deadSocials[UnityEngine.Random.Range(0, deadSocials.Count)];
							}
							if (graveTargetId > 0)
							{
								List<int> graveTargetPlace = new List<int>(DateFile.instance.GetActorAtPlace(graveTargetId));
								this.AIMoveToActor(actorId, partId, placeId, graveTargetPlace[0], graveTargetPlace[1], 25, 0, 0);
								DateFile.instance.SetMoveToActor(actorId, graveTargetId, 706);
								this.AISetMassage(57, actorId, partId, placeId, new int[1], graveTargetId, true);
								return;
							}
						}
						// Only gangs with field 201 non-zero follow others. Which social types
						// come first depends on age: from 50 on, 310 and 311 come first. The first
						// type the actor has stops the search, even if its list is empty.
						if (gangTravel != 0)
						{
							int followTargetId = 0;
							int[] youngOrder = new int[]
							{
								309,
								306,
								312,
								302,
								308,
								305,
								307,
								301,
								303,
								304,
								310,
								311
							};
							int[] oldOrder = new int[]
							{
								310,
								311,
								309,
								306,
								312,
								303,
								304,
								305,
								302,
								308,
								307,
								301
							};
							if (age >= 50)
							{
								for (int i = 0; i < oldOrder.Length; i++)
								{
									if (DateFile.instance.HaveLifeDate(actorId, oldOrder[i]))
									{
										List<int> followSocials = new List<int>(DateFile.instance.GetActorSocial(actorId, oldOrder[i], false, false));
										if (followSocials.Count > 0)
										{
											followTargetId = followSocials[UnityEngine.Random.Range(0, followSocials.Count)];
										}
										break;
									}
								}
							}
							else
							{
								for (int i = 0; i < youngOrder.Length; i++)
								{
									if (DateFile.instance.HaveLifeDate(actorId, youngOrder[i]))
									{
										List<int> followSocials = new List<int>(DateFile.instance.GetActorSocial(actorId, youngOrder[i], false, false));
										if (followSocials.Count > 0)
										{
											followTargetId = followSocials[UnityEngine.Random.Range(0, followSocials.Count)];
										}
										break;
									}
								}
							}
							if (followTargetId > 0)
							{
								List<int> followTargetPlace = new List<int>(DateFile.instance.GetActorAtPlace(followTargetId));
								this.AIMoveToActor(actorId, partId, placeId, followTargetPlace[0], followTargetPlace[1], 0, 0, followTargetId);
								DateFile.instance.SetMoveToActor(actorId, followTargetId, 707);
								return;
							}
						}
					}
					// Gangs that do not travel always send members home when away. Travelling
					// gangs send them home on goodness column 9; otherwise an actor who wanted to
					// move goes to a random place from the home place's map field 85, skipping the
					// list's first entry.
					if (gangTravel == 0)
					{
						if (isAway)
						{
							this.AIMoveToActor(actorId, partId, placeId, gangPartId, gangPlaceId, 0, 0, 0);
						}
					}
					else if (isAway && UnityEngine.Random.Range(0, 100) < int.Parse(DateFile.instance.goodnessDate[actorGoodness][9]))
					{
						this.AIMoveToActor(actorId, partId, placeId, gangPartId, gangPlaceId, 0, 0, 0);
					}
					else if (wantMove)
					{
						string[] gangPlaces = DateFile.instance.GetNewMapDate(gangPartId, gangPlaceId, 85).Split(new char[]
						{
							'|'
						});
						if (gangPlaces.Length > 0)
						{
							int toPlaceId = int.Parse(gangPlaces[UnityEngine.Random.Range(1, gangPlaces.Length)]);
							if (toPlaceId != 0)
							{
								this.AIMoveToActor(actorId, partId, placeId, gangPartId, toPlaceId, 25, 0, 0);
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Heals directly, not through the queues. When Hp or Sp is positive, each injury is reduced by
	/// 300..900 scaled by power / 100. The main-qi value falls by 400..1200, scaled the same way
	/// and clamped to 0..8000, and each of the six poisons falls by 200..600, scaled and floored at
	/// 0. Power 100 uses the raw ranges, and power 1000 multiplies them by ten.
	/// </summary>
	public void AIHealing(int actorId, int power, bool healing = true, bool mianQi = true, bool poison = true)
	{
		if (healing && (ActorMenu.instance.Hp(actorId, true) > 0 || ActorMenu.instance.Sp(actorId, true) > 0))
		{
			List<int> injuryIds = new List<int>(DateFile.instance.actorInjuryDate[actorId].Keys);
			for (int i = 0; i < injuryIds.Count; i++)
			{
				DateFile.instance.RemoveInjury(actorId, injuryIds[i], -UnityEngine.Random.Range(300, 901) * power / 100);
			}
		}
		if (mianQi)
		{
			int actorMianQi = DateFile.instance.GetActorMianQi(actorId);
			if (actorMianQi > 0)
			{
				// The main-qi value is actorsDate field 39, written back as a string.
				DateFile.instance.actorsDate[actorId][39] = Mathf.Clamp(actorMianQi - UnityEngine.Random.Range(400, 1201) * power / 100, 0, 8000).ToString();
			}
		}
		if (poison)
		{
			for (int j = 0; j < 6; j++)
			{
				int poisonValue = ActorMenu.instance.Poison(actorId, j, true);
				if (poisonValue > 0)
				{
					// Poison values are actorsDate fields 51..56.
					DateFile.instance.actorsDate[actorId][51 + j] = Mathf.Max(0, poisonValue - UnityEngine.Random.Range(200, 601) * power / 100).ToString();
				}
			}
		}
	}

	/// <summary>
	/// Test used to send an actor home: type 0 checks Hp at 50% of MaxHp or more, type 1 checks Sp
	/// the same way, type 2 checks a main-qi value of 4000 or more, and type 3 checks whether any
	/// poison is at its maximum. Any other type returns false.
	/// </summary>
	private bool AINeedBack(int actorId, int typ)
	{
		switch (typ)
		{
		case 0:
			if (ActorMenu.instance.Hp(actorId, true) >= ActorMenu.instance.MaxHp(actorId) * 50 / 100)
			{
				return true;
			}
			break;
		case 1:
			if (ActorMenu.instance.Sp(actorId, true) >= ActorMenu.instance.MaxSp(actorId) * 50 / 100)
			{
				return true;
			}
			break;
		case 2:
			if (DateFile.instance.GetActorMianQi(actorId) >= 4000)
			{
				return true;
			}
			break;
		case 3:
		{
			for (int i = 0; i < 6; i++)
			{
				if (ActorMenu.instance.Poison(actorId, i, true) >= ActorMenu.instance.MaxPoison(actorId, i))
				{
					return true;
				}
			}
			break;
		}
		}
		return false;
	}

	/// <summary>
	/// Attempts a pregnancy. It needs mother field 14 = 2, a positive field 24 for both parents, no
	/// life entry 901 yet, and a roll in 0..14999 below the product of the two field-24 values.
	/// Example: 100 and 100 give 10000 out of 15000, about 67%.
	/// </summary>
	public void AISetChildren(int fatherId, int motherId, int setFather, int setMother)
	{
		if (int.Parse(DateFile.instance.GetActorDate(motherId, 14, false)) != 2)
		{
			return;
		}
		int fatherFertility = int.Parse(DateFile.instance.GetActorDate(fatherId, 24, true));
		int motherFertility = int.Parse(DateFile.instance.GetActorDate(motherId, 24, true));
		if (fatherFertility > 0 && motherFertility > 0 && !DateFile.instance.HaveLifeDate(motherId, 901) && UnityEngine.Random.Range(0, 15000) < fatherFertility * motherFertility)
		{
			int chance = 100;
			int mianId = DateFile.instance.MianActorID();
			bool isMian = fatherId == mianId || motherId == mianId;
			// For non-player parents the child's gang comes from the father, or from the mother
			// when setFather is 0. If that gang's child level (row field 803) is crowded, the
			// chance drops to 50 at twice the row's limit, and the attempt ends at three times the
			// limit.
			if (!isMian)
			{
				int childGangId = int.Parse(DateFile.instance.GetActorDate(fatherId, 19, false));
				int childGangLevel = int.Parse(DateFile.instance.GetActorDate(fatherId, 20, false));
				if (setFather == 0)
				{
					childGangId = int.Parse(DateFile.instance.GetActorDate(motherId, 19, false));
					childGangLevel = int.Parse(DateFile.instance.GetActorDate(motherId, 20, false));
				}
				if (childGangId != 0 && childGangId != 16)
				{
					int gangValueId = DateFile.instance.GetGangValueId(childGangId, childGangLevel);
					int childLevel = int.Parse(DateFile.instance.presetGangGroupDateValue[gangValueId][803]);
					if (childLevel > 0)
					{
						int count = DateFile.instance.GetGangActor(childGangId, childLevel).Count;
						int gangMax = int.Parse(DateFile.instance.presetGangGroupDateValue[gangValueId][1]);
						if (count >= gangMax * 2)
						{
							if (count >= gangMax * 3)
							{
								return;
							}
							chance = 50;
						}
					}
				}
			}
			// Each existing 310 bond of either parent lowers the chance by 50, or by 25 when the
			// main actor is a parent; two such bonds for a non-player parent bring it to 0.
			int childPenalty = isMian ? 25 : 50;
			chance -= DateFile.instance.GetActorSocial(fatherId, 310, false, false).Count * childPenalty;
			chance -= DateFile.instance.GetActorSocial(motherId, 310, false, false).Count * childPenalty;
			if (UnityEngine.Random.Range(0, 100) < chance)
			{
				// A successful roll replaces feature 4002 with 4003 on the mother and stores life
				// entry 901: a value, father, mother and the two set flags.
				DateFile.instance.ChangeActorFeature(motherId, 4002, 4003);
				// With the main actor as a parent, the stored value is 1042 on a roll under
				// (getQuquTrun - 100) / 10, which also resets getQuquTrun; otherwise it is 7..9.
				if (isMian && UnityEngine.Random.Range(0, 100) < (DateFile.instance.getQuquTrun - 100) / 10)
				{
					DateFile.instance.getQuquTrun = 0;
					DateFile.instance.actorLife[motherId].Add(901, new List<int>
					{
						1042,
						fatherId,
						motherId,
						setFather,
						setMother
					});
				}
				else
				{
					DateFile.instance.actorLife[motherId].Add(901, new List<int>
					{
						UnityEngine.Random.Range(7, 10),
						fatherId,
						motherId,
						setFather,
						setMother
					});
				}
			}
		}
	}

	/// <summary>
	/// Stores a player event under its type and the actor in element 1. Arrays are cloned, so the
	/// caller may reuse its array. DoPeopleTrunChange later offers one random event per type.
	/// </summary>
	private void AISetEvent(int typ, int[] aiEventDate)
	{
		int eventActorId = aiEventDate[1];
		if (this.eventDate.ContainsKey(typ))
		{
			if (this.eventDate[typ].ContainsKey(eventActorId))
			{
				this.eventDate[typ][eventActorId].Add((int[])aiEventDate.Clone());
			}
			else
			{
				this.eventDate[typ].Add(eventActorId, new List<int[]>());
				this.eventDate[typ][eventActorId].Add((int[])aiEventDate.Clone());
			}
		}
		else
		{
			Dictionary<int, List<int[]>> actorEvents = new Dictionary<int, List<int[]>>();
			actorEvents.Add(eventActorId, new List<int[]>());
			actorEvents[eventActorId].Add((int[])aiEventDate.Clone());
			this.eventDate.Add(typ, actorEvents);
		}
	}

	/// <summary>
	/// Transfer amount: 100 plus minSize..maxSize percent of the holding, but never more than the
	/// holding. Example: 1000 at 25% gives 350, while a holding of 80 gives 80.
	/// </summary>
	public int ResourceSize(int actorId, int resourceId, int minSize, int maxSize)
	{
		int resource = ActorMenu.instance.ActorResource(actorId)[resourceId];
		return Mathf.Min(100 + resource * UnityEngine.Random.Range(minSize, maxSize + 1) / 100, resource);
	}

	/// <summary>
	/// Queues the actor under a battle id in UIDate.trunChangeBattleEnemys, creating the list on
	/// first use.
	/// </summary>
	private void AIBattleToPlayer(int actorId, int battleId)
	{
		if (UIDate.instance.trunChangeBattleEnemys.ContainsKey(battleId))
		{
			UIDate.instance.trunChangeBattleEnemys[battleId].Add(actorId);
		}
		else
		{
			UIDate.instance.trunChangeBattleEnemys.Add(battleId, new List<int>
			{
				actorId
			});
		}
	}

	/// <summary>
	/// Appends a life message for actorId: id, year, GetDayTrun(0), part, place, then one value per
	/// slot. Slot kinds come from the '|' list in actorMassageDate column 2: -1 drops the slot, 0
	/// replaces a zero value with otherActorId, 1 replaces an item id with its field 999, and other
	/// kinds copy the value. With otherAdd, column 3 (if non-zero) names a follow-up message
	/// written for otherActorId with the roles swapped and otherAdd false, so the chain stops after
	/// one step.
	/// </summary>
	public void AISetMassage(int massageId, int actorId, int partId, int placeId, int[] massageDate = null, int otherActorId = -1, bool otherAdd = true)
	{
		int[] massageValues = (massageDate != null) ? ((int[])massageDate.Clone()) : null;
		List<int> massage = new List<int>
		{
			massageId,
			DateFile.instance.year,
			DateFile.instance.GetDayTrun(0),
			partId,
			placeId
		};
		string[] massageTyps = DateFile.instance.actorMassageDate[massageId][2].Split(new char[]
		{
			'|'
		});
		for (int i = 0; i < massageTyps.Length; i++)
		{
			int massageTyp = int.Parse(massageTyps[i]);
			if (massageTyp != -1)
			{
				if (massageTyp == 0)
				{
					// Callers passing new int[1] rely on this: the single 0 becomes the other
					// actor's id.
					if (massageDate[i] == 0)
					{
						massageValues[i] = otherActorId;
					}
				}
				else if (massageTyp == 1)
				{
					massageValues[i] = int.Parse(DateFile.instance.GetItemDate(massageDate[i], 999, true));
				}
				massage.Add(massageValues[i]);
			}
		}
		if (DateFile.instance.actorLifeMassage.ContainsKey(actorId))
		{
			DateFile.instance.actorLifeMassage[actorId].Add(massage.ToArray());
		}
		else
		{
			DateFile.instance.actorLifeMassage.Add(actorId, new List<int[]>
			{
				massage.ToArray()
			});
		}
		if (otherAdd)
		{
			// When the other actor is the main actor, alive (field 26 = 0), and this actor's field
			// 3 is -1, ChangeFavor is called with a zero amount.
			if (otherActorId != -1 && otherActorId == DateFile.instance.MianActorID() && int.Parse(DateFile.instance.GetActorDate(otherActorId, 26, false)) == 0 && int.Parse(DateFile.instance.GetActorDate(actorId, 3, false)) == -1)
			{
				DateFile.instance.ChangeFavor(actorId, 0, false, false);
			}
			int nextMassageId = int.Parse(DateFile.instance.actorMassageDate[massageId][3]);
			if (nextMassageId != 0)
			{
				// The original massageDate is passed, not the converted values, so the follow-up
				// message derives its own slots.
				this.AISetMassage(nextMassageId, otherActorId, partId, placeId, massageDate, actorId, false);
			}
		}
	}

	/// <summary>
	/// needHealingActor maps healing type to patient to injury id. A repeat entry for the same
	/// patient and type overwrites the injury id.
	/// </summary>
	private void AddActorToNeedHealing(int actorId, int healingTyp, int injuryId)
	{
		if (this.needHealingActor.ContainsKey(healingTyp))
		{
			if (this.needHealingActor[healingTyp].ContainsKey(actorId))
			{
				this.needHealingActor[healingTyp][actorId] = injuryId;
			}
			else
			{
				this.needHealingActor[healingTyp].Add(actorId, injuryId);
			}
		}
		else
		{
			Dictionary<int, int> healingActors = new Dictionary<int, int>();
			healingActors.Add(actorId, injuryId);
			this.needHealingActor.Add(healingTyp, healingActors);
		}
	}

	/// <summary>
	/// Mood changes add up per actor over the whole pass and are applied in one SetActorMood call
	/// each.
	/// </summary>
	private void AiMoodChange(int actorId, int value)
	{
		if (this.actorMoodChange.ContainsKey(actorId))
		{
			this.actorMoodChange[actorId] += value;
		}
		else
		{
			this.actorMoodChange.Add(actorId, value);
		}
	}

	/// <summary>
	/// Fame changes are kept per actor as a list of (fame id, size, other actor). Every entry is
	/// applied, but DoPeopleTrunChange passes -1 instead of the third value.
	/// </summary>
	private void AiFameChange(int actorId, int fameId, int fameSize, int otherActorId = 0)
	{
		if (this.actorFameChange.ContainsKey(actorId))
		{
			this.actorFameChange[actorId].Add(new int[]
			{
				fameId,
				fameSize,
				otherActorId
			});
		}
		else
		{
			this.actorFameChange.Add(actorId, new List<int[]>
			{
				new int[]
				{
					fameId,
					fameSize,
					otherActorId
				}
			});
		}
	}

	/// <summary>
	/// Adds one random injury. Body parts 0..2 and 7..8 are always eligible; 3..6 only when field
	/// 31 + part is 1. The level is typ + damageLevel, or with -1 a random +1 (72%), +2 (18%) or +3
	/// (10%); typ 0 or 10 selects a different row range of bodyInjuryDate. Duration is 120..480 on
	/// 10%, 60..240 on 22.5%, otherwise 30..120, scaled by addPower / 100.
	/// </summary>
	private void MakeAIInjury(int actorId, int typ, int damageLevel = -1, int addPower = 100)
	{
		List<int> bodyParts = new List<int>();
		for (int i = 0; i < 9; i++)
		{
			if (i < 3 || i > 6 || int.Parse(DateFile.instance.GetActorDate(actorId, 31 + i, false)) == 1)
			{
				bodyParts.Add(i);
			}
		}
		int bodyPart = bodyParts[UnityEngine.Random.Range(0, bodyParts.Count)];
		int injuryLevel = (damageLevel != -1) ? (typ + damageLevel) : ((UnityEngine.Random.Range(0, 100) < 10) ? (typ + 3) : ((UnityEngine.Random.Range(0, 100) < 20) ? (typ + 2) : (typ + 1)));
		List<string> injuryIds = new List<string>(DateFile.instance.bodyInjuryDate[bodyPart][injuryLevel].Split(new char[]
		{
			'|'
		}));
		int injuryId = int.Parse(injuryIds[UnityEngine.Random.Range(0, injuryIds.Count)]);
		int time = (UnityEngine.Random.Range(0, 100) < 10) ? UnityEngine.Random.Range(120, 481) : ((UnityEngine.Random.Range(0, 100) < 25) ? UnityEngine.Random.Range(60, 241) : UnityEngine.Random.Range(30, 121));
		DateFile.instance.AddInjury(actorId, injuryId, time * addPower / 100, false);
	}

	/// <summary>
	/// Resolves a fight between two groups. Each side sums field 993 and multiplies it by its
	/// power, and averages field 994. Example: one attacker at 1000 with power 5 has 5000 against
	/// an enemy sum of 2000; 5000 exceeds twice 2000, so attackers take level-1 injuries and
	/// enemies level 3.
	/// </summary>
	private void DoAIBattle(int actorId, int enemyId, int partId, int placeId, List<int> helpActorIds, List<int> helpEnemyIds, int actorPower, int enemyPower)
	{
		int[] actorPowers = new int[2];
		int[] enemyPowers = new int[2];
		for (int i = 0; i < helpActorIds.Count; i++)
		{
			int helperId = helpActorIds[i];
			actorPowers[0] += int.Parse(DateFile.instance.GetActorDate(helperId, 993, false));
			actorPowers[1] += int.Parse(DateFile.instance.GetActorDate(helperId, 994, false));
		}
		actorPowers[0] *= actorPower;
		// The averaged field 994 is used below as the percent chance that each injury the other
		// side takes is of type 10.
		actorPowers[1] /= helpActorIds.Count;
		for (int j = 0; j < helpEnemyIds.Count; j++)
		{
			int helperId = helpEnemyIds[j];
			enemyPowers[0] += int.Parse(DateFile.instance.GetActorDate(helperId, 993, false));
			enemyPowers[1] += int.Parse(DateFile.instance.GetActorDate(helperId, 994, false));
		}
		enemyPowers[0] *= enemyPower;
		enemyPowers[1] /= helpEnemyIds.Count;
		int actorInjuryLevel = 0;
		int enemyInjuryLevel = 0;
		// A side with more than double the other's power wins big (levels 1 and 3, mood ±2, fame
		// 201 or 202 of size 2); more than 1.5 times wins (levels 1 and 2, mood ±1, size 1).
		// Otherwise both suffer level 3 on 25%, level 2 on 50% of the rest, else level 1, with
		// mood losses and no fame.
		if (actorPowers[0] > enemyPowers[0] * 2)
		{
			actorInjuryLevel = 1;
			enemyInjuryLevel = 3;
			for (int i = 0; i < helpActorIds.Count; i++)
			{
				int helperId = helpActorIds[i];
				this.AiMoodChange(helperId, 2);
				this.AiFameChange(helperId, 201, 2, 0);
				this.AISetMassage(31, helperId, partId, placeId, new int[1], enemyId, true);
			}
			for (int j = 0; j < helpEnemyIds.Count; j++)
			{
				int helperId = helpEnemyIds[j];
				this.AiMoodChange(helperId, -2);
				this.AiFameChange(helperId, 202, 2, 0);
				this.AISetMassage(32, helperId, partId, placeId, new int[1], actorId, true);
			}
		}
		else if (actorPowers[0] > enemyPowers[0] * 1.5f)
		{
			actorInjuryLevel = 1;
			enemyInjuryLevel = 2;
			for (int i = 0; i < helpActorIds.Count; i++)
			{
				int helperId = helpActorIds[i];
				this.AiMoodChange(helperId, 1);
				this.AiFameChange(helperId, 201, 1, 0);
				this.AISetMassage(33, helperId, partId, placeId, new int[1], enemyId, true);
			}
			for (int j = 0; j < helpEnemyIds.Count; j++)
			{
				int helperId = helpEnemyIds[j];
				this.AiMoodChange(helperId, -1);
				this.AiFameChange(helperId, 202, 1, 0);
				this.AISetMassage(34, helperId, partId, placeId, new int[1], actorId, true);
			}
		}
		else if (enemyPowers[0] > actorPowers[0] * 2)
		{
			actorInjuryLevel = 3;
			enemyInjuryLevel = 1;
			for (int i = 0; i < helpActorIds.Count; i++)
			{
				int helperId = helpActorIds[i];
				this.AiMoodChange(helperId, -2);
				this.AiFameChange(helperId, 202, 2, 0);
				this.AISetMassage(32, helperId, partId, placeId, new int[1], enemyId, true);
			}
			for (int j = 0; j < helpEnemyIds.Count; j++)
			{
				int helperId = helpEnemyIds[j];
				this.AiMoodChange(helperId, 2);
				this.AiFameChange(helperId, 201, 2, 0);
				this.AISetMassage(31, helperId, partId, placeId, new int[1], actorId, true);
			}
		}
		else if (enemyPowers[0] > actorPowers[0] * 1.5f)
		{
			actorInjuryLevel = 2;
			enemyInjuryLevel = 1;
			for (int i = 0; i < helpActorIds.Count; i++)
			{
				int helperId = helpActorIds[i];
				this.AiMoodChange(helperId, -1);
				this.AiFameChange(helperId, 202, 1, 0);
				this.AISetMassage(34, helperId, partId, placeId, new int[1], enemyId, true);
			}
			for (int j = 0; j < helpEnemyIds.Count; j++)
			{
				int helperId = helpEnemyIds[j];
				this.AiMoodChange(helperId, 1);
				this.AiFameChange(helperId, 201, 1, 0);
				this.AISetMassage(33, helperId, partId, placeId, new int[1], actorId, true);
			}
		}
		else if (UnityEngine.Random.Range(0, 100) < 25)
		{
			actorInjuryLevel = 3;
			enemyInjuryLevel = 3;
			for (int i = 0; i < helpActorIds.Count; i++)
			{
				int helperId = helpActorIds[i];
				this.AiMoodChange(helperId, -3);
				this.AISetMassage(35, helperId, partId, placeId, new int[1], enemyId, true);
			}
			for (int j = 0; j < helpEnemyIds.Count; j++)
			{
				int helperId = helpEnemyIds[j];
				this.AiMoodChange(helperId, -3);
				this.AISetMassage(35, helperId, partId, placeId, new int[1], actorId, true);
			}
		}
		else if (UnityEngine.Random.Range(0, 100) < 50)
		{
			actorInjuryLevel = 2;
			enemyInjuryLevel = 2;
			for (int i = 0; i < helpActorIds.Count; i++)
			{
				int helperId = helpActorIds[i];
				this.AiMoodChange(helperId, -2);
				this.AISetMassage(36, helperId, partId, placeId, new int[1], enemyId, true);
			}
			for (int j = 0; j < helpEnemyIds.Count; j++)
			{
				int helperId = helpEnemyIds[j];
				this.AiMoodChange(helperId, -2);
				this.AISetMassage(36, helperId, partId, placeId, new int[1], actorId, true);
			}
		}
		else
		{
			actorInjuryLevel = 1;
			enemyInjuryLevel = 1;
			for (int i = 0; i < helpActorIds.Count; i++)
			{
				int helperId = helpActorIds[i];
				this.AiMoodChange(helperId, -1);
				this.AISetMassage(37, helperId, partId, placeId, new int[1], enemyId, true);
			}
			for (int j = 0; j < helpEnemyIds.Count; j++)
			{
				int helperId = helpEnemyIds[j];
				this.AiMoodChange(helperId, -1);
				this.AISetMassage(37, helperId, partId, placeId, new int[1], actorId, true);
			}
		}
		// Each participant takes 1..3 injuries at power 200.
		for (int i = 0; i < helpActorIds.Count; i++)
		{
			int hurtActorId = helpActorIds[i];
			int injuryCount = 1 + UnityEngine.Random.Range(0, 3);
			for (int j = 0; j < injuryCount; j++)
			{
				this.MakeAIInjury(hurtActorId, (UnityEngine.Random.Range(0, 100) < enemyPowers[1]) ? 10 : 0, actorInjuryLevel, 200);
			}
		}
		for (int i = 0; i < helpEnemyIds.Count; i++)
		{
			int hurtEnemyId = helpEnemyIds[i];
			int injuryCount = 1 + UnityEngine.Random.Range(0, 3);
			for (int j = 0; j < injuryCount; j++)
			{
				this.MakeAIInjury(hurtEnemyId, (UnityEngine.Random.Range(0, 100) < actorPowers[1]) ? 10 : 0, enemyInjuryLevel, 200);
			}
		}
	}

	/// <summary>
	/// Whether actorId may adopt childrenId. The child must not be the main actor, have field 6 = 1
	/// or be in GetFamily, and must be 14 or younger with no 303 or 304 links. The adopter needs
	/// field 2 = 0 and age 30 or more. The child must also match the adopter's gang sex rule (gang
	/// field 5, 0 meaning any) and not belong to another gang of type 1.
	/// </summary>
	private bool AIGetChildren(int actorId, int childrenId)
	{
		if (childrenId == DateFile.instance.MianActorID() || int.Parse(DateFile.instance.GetActorDate(childrenId, 6, false)) == 1 || DateFile.instance.GetFamily(true, true).Contains(childrenId))
		{
			return false;
		}
		int gangId = int.Parse(DateFile.instance.GetActorDate(actorId, 19, false));
		int childGangId = int.Parse(DateFile.instance.GetActorDate(childrenId, 19, false));
		if (int.Parse(DateFile.instance.GetActorDate(actorId, 2, false)) != 0 || DateFile.instance.GetActorSocial(childrenId, 303, false, false).Count > 0 || DateFile.instance.GetActorSocial(childrenId, 304, false, false).Count > 0 || (childGangId != gangId && int.Parse(DateFile.instance.GetGangDate(childGangId, 2)) == 1))
		{
			return false;
		}
		int gangSex = int.Parse(DateFile.instance.GetGangDate(gangId, 5));
		return (gangSex == 0 || int.Parse(DateFile.instance.GetActorDate(childrenId, 14, false)) == gangSex) && int.Parse(DateFile.instance.GetActorDate(actorId, 11, false)) >= 30 && int.Parse(DateFile.instance.GetActorDate(childrenId, 11, false)) <= 14;
	}

	/// <summary>
	/// Completes an adoption. The actor becomes father or mother by field 14, the other parent is
	/// -1, both gain mood 10, and fame entries 7 and 9 are added. A child from another gang moves
	/// into the actor's gang at the level from row field 803 clamped to 0..9, using 9 when that is
	/// 0 or when that level's sex rule (row 101) does not match the child.
	/// </summary>
	private void AISetOtherChildren(int actorId, int childrenId, int partId, int placeId)
	{
		int fatherId = (int.Parse(DateFile.instance.GetActorDate(actorId, 14, false)) == 1) ? actorId : -1;
		int motherId = (int.Parse(DateFile.instance.GetActorDate(actorId, 14, false)) == 2) ? actorId : -1;
		int gangId = int.Parse(DateFile.instance.GetActorDate(actorId, 19, false));
		int childGangId = int.Parse(DateFile.instance.GetActorDate(childrenId, 19, false));
		int childSex = int.Parse(DateFile.instance.GetActorDate(childrenId, 14, false));
		DateFile.instance.AddActorChildrenSocial(fatherId, motherId, childrenId, 304);
		this.AiMoodChange(actorId, 10);
		this.AiMoodChange(childrenId, 10);
		this.AiFameChange(actorId, 7, 1, childrenId);
		this.AiFameChange(childrenId, 9, 1, actorId);
		this.AISetMassage((childSex == 1) ? 43 : 44, actorId, partId, placeId, new int[1], childrenId, true);
		this.AISetMassage((int.Parse(DateFile.instance.GetActorDate(actorId, 14, false)) == 1) ? 79 : 80, childrenId, partId, placeId, new int[1], actorId, true);
		if (childGangId != gangId)
		{
			int toGangLevel = Mathf.Clamp(int.Parse(DateFile.instance.presetGangGroupDateValue[DateFile.instance.GetGangValueId(gangId, int.Parse(DateFile.instance.GetActorDate(actorId, 20, false)))][803]), 0, 9);
			int levelSex = int.Parse(DateFile.instance.presetGangGroupDateValue[DateFile.instance.GetGangValueId(gangId, toGangLevel)][101]);
			if (levelSex > 0 && childSex != levelSex)
			{
				toGangLevel = 9;
			}
			this.AIChangeGong(childrenId, childGangId, int.Parse(DateFile.instance.GetActorDate(childrenId, 20, false)), gangId, (toGangLevel == 0) ? 9 : toGangLevel);
		}
	}

	/// <summary>
	/// Adds a one-way 312 bond from actorId to loveId. Unless loveId is the main actor, the other
	/// side returns it on a roll under AIGetLove(loveId, actorId), with mood +10 for both; the main
	/// actor instead gets turn event 224.
	/// </summary>
	private void AISetOtherLove(int mianActorId, int actorId, int loveId, int partId, int placeId)
	{
		DateFile.instance.AddSocial(actorId, loveId, 312);
		this.AISetMassage(46, actorId, partId, placeId, new int[1], loveId, true);
		if (loveId != mianActorId && UnityEngine.Random.Range(0, 100) < this.AIGetLove(loveId, actorId))
		{
			DateFile.instance.AddSocial(loveId, actorId, 312);
			this.AiMoodChange(actorId, 10);
			this.AiMoodChange(loveId, 10);
			this.AISetMassage(46, loveId, partId, placeId, new int[1], actorId, true);
		}
		if (loveId == mianActorId)
		{
			this.aiTrunEvents.Add(new int[]
			{
				224,
				partId,
				placeId,
				actorId
			});
		}
	}

	/// <summary>
	/// Love score as a percentage. It is 0 if either party is 3 or younger, and 0 for equal field
	/// 14 unless actor field 21 is non-zero. Otherwise it starts at 20 and adds 20 if actorId's
	/// field 14 is 2, 20 for equal field 14, 20 if neither is the main actor, (lover field 15 -
	/// 300) / 10, and 10 minus the age gap. Penalties follow for existing 312/306/309 bonds (field
	/// 209 / 100 + 30 each), 60 for a non-zero field 2, and 30 for a zero field 24 on either side.
	/// </summary>
	private int AIGetLove(int actorId, int loverId)
	{
		int age = int.Parse(DateFile.instance.GetActorDate(actorId, 11, false));
		int loverAge = int.Parse(DateFile.instance.GetActorDate(loverId, 11, false));
		if (age > 3 && loverAge > 3)
		{
			int mianId = DateFile.instance.MianActorID();
			int sex = int.Parse(DateFile.instance.GetActorDate(actorId, 14, false));
			int loverSex = int.Parse(DateFile.instance.GetActorDate(loverId, 14, false));
			// Example: actor with field 14 = 2 and lover with 1, ages 20 and 24, neither the main
			// actor, lover field 15 = 400, no bonds: 20 + 20 + 20 + 10 + 6 = 76.
			int love = int.Parse(DateFile.instance.GetActorDate(actorId, 21, false)) != 0 || sex != loverSex ? 20 : 0;
			if (love > 0)
			{
				int actorPenalty = int.Parse(DateFile.instance.GetActorDate(actorId, 209, true)) / 100 + 30;
				int loverPenalty = int.Parse(DateFile.instance.GetActorDate(loverId, 209, true)) / 100 + 30;
				love += ((sex == 2) ? 20 : 0);
				love += ((sex == loverSex) ? 20 : 0);
				love += ((actorId != mianId && loverId != mianId) ? 20 : 0);
				love += (int.Parse(DateFile.instance.GetActorDate(loverId, 15, true)) - 300) / 10;
				love += 10 - Mathf.Abs(age - loverAge);
				if (DateFile.instance.HaveLifeDate(actorId, 312))
				{
					love -= actorPenalty;
				}
				love -= (DateFile.instance.HaveLifeDate(actorId, 306) ? actorPenalty : 0);
				love -= (DateFile.instance.HaveLifeDate(loverId, 306) ? loverPenalty : 0);
				love -= (DateFile.instance.HaveLifeDate(actorId, 309) ? actorPenalty : 0);
				love -= (DateFile.instance.HaveLifeDate(loverId, 309) ? loverPenalty : 0);
				love -= ((int.Parse(DateFile.instance.GetActorDate(actorId, 2, false)) != 0) ? 60 : 0);
				love -= ((int.Parse(DateFile.instance.GetActorDate(loverId, 2, false)) != 0) ? 60 : 0);
				love -= ((int.Parse(DateFile.instance.GetActorDate(actorId, 24, true)) == 0) ? 30 : 0);
				love -= ((int.Parse(DateFile.instance.GetActorDate(loverId, 24, true)) == 0) ? 30 : 0);
			}
			return love;
		}
		return 0;
	}

	/// <summary>
	/// Queues a move toward toPartId/toPlaceId. With randToPlace above 0, that percent of the time
	/// a random cell from GetWorldMapNeighbor(range) replaces the place, where range is randSize
	/// plus 3 when changing part. No move is queued if the result is the current cell.
	/// </summary>
	private void AIMoveToActor(int actorId, int partId, int placeId, int toPartId, int toPlaceId, int randToPlace = 25, int randSize = 0, int toActorId = 0)
	{
		int targetPlaceId = toPlaceId;
		int range = (partId != toPartId) ? (randSize + 3) : randSize;
		if (randToPlace > 0 && UnityEngine.Random.Range(0, 100) < randToPlace)
		{
			List<int> neighbors = new List<int>(DateFile.instance.GetWorldMapNeighbor(toPartId, toPlaceId, range));
			targetPlaceId = neighbors[UnityEngine.Random.Range(0, neighbors.Count)];
		}
		if (partId != toPartId || placeId != targetPlaceId)
		{
			this.AINeedMove(actorId, toPartId, targetPlaceId, toActorId);
		}
	}

	/// <summary>
	/// Keeps one pending move per actor; a later call overwrites the earlier destination and follow
	/// target.
	/// </summary>
	private void AINeedMove(int actorId, int partId, int placeId, int toActorId)
	{
		if (this.actorNeedMove.ContainsKey(actorId))
		{
			this.actorNeedMove[actorId][0] = partId;
			this.actorNeedMove[actorId][1] = placeId;
			this.actorNeedMove[actorId][2] = toActorId;
		}
		else
		{
			this.actorNeedMove.Add(actorId, new int[]
			{
				partId,
				placeId,
				toActorId
			});
		}
	}

	/// <summary>
	/// Drops items when the used size exceeds capacity; actorId -999 means the warehouse. Only
	/// items with field 3 = 1 count, bucketed by field 8 / 3 clamped to 1..3 (levels 0..5 go to 1,
	/// 6..8 to 2, 9 and up to 3), and only the lowest non-empty bucket loses items. The count is
	/// excess / 500 clamped to 1..min(bucket size, maxLoseSize), so an excess of 1600 loses 3.
	/// </summary>
	private void AILoseItem(int actorId, int partId, int placeId, int maxLoseSize)
	{
		int useItemSize = ActorMenu.instance.GetUseItemSize(actorId);
		int maxItemSize = (actorId == -999) ? Warehouse.instance.GetWarehouseMaxSize() : ActorMenu.instance.GetMaxItemSize(actorId);
		if (useItemSize > maxItemSize)
		{
			List<int> itemIds = new List<int>(DateFile.instance.actorItemsDate[actorId].Keys);
			Dictionary<int, List<int>> itemsByLevel = new Dictionary<int, List<int>>
			{
				{
					1,
					new List<int>()
				},
				{
					2,
					new List<int>()
				},
				{
					3,
					new List<int>()
				}
			};
			for (int i = 0; i < itemIds.Count; i++)
			{
				int itemId = itemIds[i];
				if (int.Parse(DateFile.instance.GetItemDate(itemId, 3, true)) == 1)
				{
					itemsByLevel[Mathf.Clamp(int.Parse(DateFile.instance.GetItemDate(itemId, 8, true)) / 3, 1, 3)].Add(itemId);
				}
			}
			for (int j = 0; j < itemsByLevel.Count; j++)
			{
				int level = j + 1;
				if (itemsByLevel[level].Count > 0)
				{
					int loseCount = Mathf.Clamp((useItemSize - maxItemSize) / 500, 1, Mathf.Min(itemsByLevel[level].Count, maxLoseSize));
					for (int k = 0; k < loseCount; k++)
					{
						int index = UnityEngine.Random.Range(0, itemsByLevel[level].Count);
						int loseItemId = itemsByLevel[level][index];
						// Each drop removes a random 1..all units of that item.
						int loseNumber = UnityEngine.Random.Range(1, DateFile.instance.GetItemNumber(actorId, loseItemId) + 1);
						DateFile.instance.LoseItem(actorId, loseItemId, loseNumber, true, true);
						itemsByLevel[level].Remove(itemsByLevel[level][index]);
						// Family members get a mood loss, message 107 and event 241. The warehouse
						// case charges the main actor's mood, adds event 240 and shows a tip.
						if (actorId != -999)
						{
							if (DateFile.instance.GetFamily(true, true).Contains(actorId))
							{
								this.AiMoodChange(actorId, -int.Parse(DateFile.instance.GetItemDate(loseItemId, 103, true)) * loseNumber);
								this.AISetMassage(107, actorId, partId, placeId, new int[]
								{
									loseItemId
								}, -1, true);
								this.aiTrunEvents.Add(new int[]
								{
									241,
									actorId,
									loseItemId
								});
							}
						}
						else
						{
							this.AiMoodChange(DateFile.instance.MianActorID(), -int.Parse(DateFile.instance.GetItemDate(loseItemId, 103, true)) * loseNumber);
							this.aiTrunEvents.Add(new int[]
							{
								240,
								loseItemId
							});
							TipsWindow.instance.InRead(18, new string[]
							{
								DateFile.instance.SetColoer(20001 + int.Parse(DateFile.instance.GetItemDate(loseItemId, 8, true)), DateFile.instance.GetItemDate(loseItemId, 0, false), false)
							});
						}
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Gang moves are listed per actor and applied in order, so when there are several, the last
	/// one sets fields 19 and 20.
	/// </summary>
	private void AIChangeGong(int actorId, int baseGongId, int baseGongLevel, int toGongId, int toGongLevel)
	{
		if (this.actorNeedChangeGong.ContainsKey(actorId))
		{
			this.actorNeedChangeGong[actorId].Add(new int[]
			{
				baseGongId,
				baseGongLevel,
				toGongId,
				toGongLevel
			});
		}
		else
		{
			this.actorNeedChangeGong.Add(actorId, new List<int[]>
			{
				new int[]
				{
					baseGongId,
					baseGongLevel,
					toGongId,
					toGongLevel
				}
			});
		}
	}

	/// <summary>
	/// Only one gang-level change per actor is kept; a later call overwrites it. DoPeopleTrunChange
	/// applies only element 2 to field 20.
	/// </summary>
	private void AIChangeGongLevel(int actorId, int gangId, int baseLevel, int toLevel)
	{
		if (this.actorNeedChangeGongLevel.ContainsKey(actorId))
		{
			this.actorNeedChangeGongLevel[actorId][0] = gangId;
			this.actorNeedChangeGongLevel[actorId][1] = baseLevel;
			this.actorNeedChangeGongLevel[actorId][2] = toLevel;
		}
		else
		{
			this.actorNeedChangeGongLevel.Add(actorId, new int[]
			{
				gangId,
				baseLevel,
				toLevel
			});
		}
	}

	/// <summary>
	/// Pinned actors keep their place, because DoPeopleTrunChange skips their queued move; the
	/// Contains check keeps the list free of repeats.
	/// </summary>
	private void AICantMove(int actorId)
	{
		if (!this.cantMoveActor.Contains(actorId))
		{
			this.cantMoveActor.Add(actorId);
		}
	}

	/// <summary>
	/// Creates a fresh aiYearEvents list and returns it.
	/// </summary>
	public List<int[]> YearAIChange()
	{
		this.aiYearEvents = new List<int[]>();
		if (int.Parse(DateFile.instance.partWorldMapDate[DateFile.instance.mianPartId][101]) != 0)
		{
		}
		return this.aiYearEvents;
	}

	private void DoYearAIChange(int actorId, int partId, int placeId)
	{
	}

	// 换季时所有人的行动 (UIDate.TrunChange): 各地的人按 DoTrunAIChange 行动, 再把收集的变化施加下去
	public IEnumerator DoPeopleTrunChange()
	{
		// Pass order: clear all queues, build the main actor's item groups once, run every living
		// non-main actor place by place, then apply the queued effects.
		int mianActorId = DateFile.instance.MianActorID();
		this.aiTrunEvents = new List<int[]>();
		this.actorMoodChange.Clear();
		this.actorFameChange.Clear();
		this.actorNeedMove.Clear();
		this.actorNeedChangeGong.Clear();
		this.actorNeedChangeGongLevel.Clear();
		this.eventDate.Clear();
		this.cantMoveActor.Clear();
		this.cantDoEventActor.Clear();
		this.getRActorId.Clear();
		this.loseRActorId.Clear();
		this.getGongFaId.Clear();
		this.needUpdatePlace.Clear();
		// doEquipActors gets one entry per part, keyed by its position in the pass, listing the
		// actors processed there.
		UIDate.instance.doEquipActors = new Dictionary<int, List<int>>();
		Dictionary<int, List<int>> mianActorItem = this.GetMianActorItem(mianActorId);
		List<int> partIds = new List<int>(DateFile.instance.newWorldDate.Keys);
		for (int i = 0; i < partIds.Count; i++)
		{
			int partId = partIds[i];
			int worldId = this.GetPartWorldId(partId);
			List<int> equipActors = new List<int>();
			List<int> placeIds = new List<int>(DateFile.instance.newWorldDate[partId].Keys);
			for (int j = 0; j < placeIds.Count; j++)
			{
				int placeId = placeIds[j];
				this.baseActors = new List<int>();
				this.dieActors = new List<int>();
				// Actors with a positive field 26 go to dieActors and the rest to baseActors;
				// DoTrunAIChange reads both fields for this place.
				List<int> placeActors = DateFile.instance.GetPlaceActors(partId, placeId);
				for (int k = 0; k < placeActors.Count; k++)
				{
					if (int.Parse(DateFile.instance.GetActorDate(placeActors[k], 26, false)) > 0)
					{
						this.dieActors.Add(placeActors[k]);
					}
					else
					{
						this.baseActors.Add(placeActors[k]);
					}
				}
				for (int k = 0; k < this.baseActors.Count; k++)
				{
					int actorId = this.baseActors[k];
					// allActors collects every living actor seen, including the main actor, who is
					// otherwise skipped.
					UIDate.instance.allActors.Add(actorId);
					if (actorId != mianActorId)
					{
						this.DoTrunAIChange(actorId, partId, placeId, mianActorId, worldId, mianActorItem);
						equipActors.Add(actorId);
					}
				}
			}
			UIDate.instance.doEquipActors.Add(UIDate.instance.doEquipActors.Count, equipActors);
			// Yields DateFile.instance.waitForFrame once per part, so the pass is spread over
			// frames.
			yield return DateFile.instance.waitForFrame;
		}
		// 同道随主角 (不在地格名单上), 一样过季
		foreach (int actorId in DateFile.instance.GetFamily(true, true))
		{
			if (!UIDate.instance.allActors.Contains(actorId))
			{
				UIDate.instance.allActors.Add(actorId);
			}
		}
		// Application order after all parts: summed moods, fame entries, gang moves, gang-level
		// changes, resource windfalls and losses, moves, then player events.
		foreach (KeyValuePair<int, int> mood in this.actorMoodChange)
		{
			DateFile.instance.SetActorMood(mood.Key, mood.Value, 100, false);
		}
		foreach (KeyValuePair<int, List<int[]>> fame in this.actorFameChange)
		{
			for (int i = 0; i < fame.Value.Count; i++)
			{
				DateFile.instance.SetActorFameList(fame.Key, fame.Value[i][0], fame.Value[i][1], -1);
			}
		}
		// Gang moves run before gang-level changes, so a queued level change for the same actor
		// overrides the level set by a gang move.
		foreach (KeyValuePair<int, List<int[]>> gong in this.actorNeedChangeGong)
		{
			for (int i = 0; i < gong.Value.Count; i++)
			{
				DateFile.instance.actorsDate[gong.Key][19] = gong.Value[i][2].ToString();
				DateFile.instance.actorsDate[gong.Key][20] = gong.Value[i][3].ToString();
			}
		}
		foreach (KeyValuePair<int, int[]> gongLevel in this.actorNeedChangeGongLevel)
		{
			DateFile.instance.actorsDate[gongLevel.Key][20] = gongLevel.Value[2].ToString();
		}
		for (int i = 0; i < this.getRActorId.Count; i++)
		{
			int[] getR = this.getRActorId[i];
			// Windfalls and losses are sized with ResourceSize 10..20 at this point, using
			// holdings after the turn's transfers.
			UIDate.instance.ChangeResource(getR[0], getR[1], this.ResourceSize(getR[0], getR[1], 10, 20), false);
		}
		for (int i = 0; i < this.loseRActorId.Count; i++)
		{
			int[] loseR = this.loseRActorId[i];
			UIDate.instance.ChangeResource(loseR[0], loseR[1], -this.ResourceSize(loseR[0], loseR[1], 10, 20), false);
		}
		foreach (KeyValuePair<int, int[]> move in this.actorNeedMove)
		{
			// Pinned actors keep their place; actors with a follow target get SetMoveToActor type
			// 0 after moving.
			if (this.cantMoveActor.Contains(move.Key))
			{
				continue;
			}
			DateFile.instance.MoveToPlace(move.Value[0], move.Value[1], move.Key, false);
			if (move.Value[2] > 0)
			{
				DateFile.instance.SetMoveToActor(move.Key, move.Value[2], 0);
			}
		}
		// 每类给主角的事件, 取一人的一件
		foreach (KeyValuePair<int, Dictionary<int, List<int[]>>> events in this.eventDate)
		{
			List<int> eventActors = new List<int>(events.Value.Keys);
			// Actors in cantDoEventActor are removed before choosing. Each type then yields at
			// most one event: a random actor, then a random one of that actor's events.
			eventActors.RemoveAll((int actorId) => this.cantDoEventActor.Contains(actorId));
			if (eventActors.Count > 0)
			{
				List<int[]> actorEvents = events.Value[eventActors[UnityEngine.Random.Range(0, eventActors.Count)]];
				UIDate.instance.aiEventDate.Add(actorEvents[UnityEngine.Random.Range(0, actorEvents.Count)]);
			}
		}
		// maxXXValue records how many parts are in xxPartIds after this pass.
		this.maxXXValue = DateFile.instance.xxPartIds.Count;
		if (this.needUpdatePlace.Count > 0)
		{
			WorldMapSystem.instance.UpdateWorldMap();
		}
		// Clearing UIDate.doAIChange marks the pass as finished.
		UIDate.instance.doAIChange = false;
	}

	private int GetPartWorldId(int partId)
	{
		// Returns the first world in baseWorldDate that contains the part, or mianWorldId if none
		// does.
		foreach (KeyValuePair<int, Dictionary<int, int[]>> world in DateFile.instance.baseWorldDate)
		{
			if (world.Value.ContainsKey(partId))
			{
				return world.Key;
			}
		}
		return DateFile.instance.mianWorldId;
	}

	// 主角可被人求取的物品, 按 DoTrunAIChange 所用的类别: 17 功法书, 30 毒, 34 35 37 心情物品, 11 12 13 39 61~66 药, 0 其他
	private Dictionary<int, List<int>> GetMianActorItem(int mianActorId)
	{
		// Every key is created up front, so DoTrunAIChange can read mianActorItem[k].Count without
		// checking. Only usable items (field 3 non-zero) count, and a kind-31 item may appear
		// under several keys.
		Dictionary<int, List<int>> items = new Dictionary<int, List<int>>();
		int[] keys = new int[] { 0, 11, 12, 13, 17, 30, 34, 35, 37, 39, 61, 62, 63, 64, 65, 66 };
		for (int i = 0; i < keys.Length; i++)
		{
			items.Add(keys[i], new List<int>());
		}
		List<int> itemIds = new List<int>(DateFile.instance.actorItemsDate[mianActorId].Keys);
		for (int i = 0; i < itemIds.Count; i++)
		{
			int itemId = itemIds[i];
			if (itemId <= 0 || int.Parse(DateFile.instance.GetItemDate(itemId, 3, true)) == 0)
			{
				continue;
			}
			int itemTyp = int.Parse(DateFile.instance.GetItemDate(itemId, 5, true));
			switch (itemTyp)
			{
			case 21:
				if (int.Parse(DateFile.instance.GetItemDate(itemId, 31, true)) == 17)
				{
					items[17].Add(itemId);
				}
				break;
			case 30:
			case 34:
			case 35:
			case 37:
				items[itemTyp].Add(itemId);
				break;
			case 31:
				if (int.Parse(DateFile.instance.GetItemDate(itemId, 11, true)) < 0)
				{
					items[11].Add(itemId);
				}
				if (int.Parse(DateFile.instance.GetItemDate(itemId, 12, true)) < 0)
				{
					items[12].Add(itemId);
				}
				if (int.Parse(DateFile.instance.GetItemDate(itemId, 13, true)) > 0)
				{
					items[13].Add(itemId);
				}
				if (int.Parse(DateFile.instance.GetItemDate(itemId, 39, true)) < 0)
				{
					items[39].Add(itemId);
				}
				for (int j = 0; j < 6; j++)
				{
					if (int.Parse(DateFile.instance.GetItemDate(itemId, 61 + j, true)) < 0)
					{
						items[61 + j].Add(itemId);
					}
				}
				break;
			default:
				items[0].Add(itemId);
				break;
			}
		}
		return items;
	}

	/// <summary>
	/// Shared instance set in Awake.
	/// </summary>
	public static PeopleLifeAI instance;

	private List<int[]> aiYearEvents;

	/// <summary>
	/// Turn events for the player, added during a pass and reset at its start. Most start with
	/// event id, part, place and acting actor; 248 carries only part and place, 241 actor and item,
	/// 240 only the item.
	/// </summary>
	public List<int[]> aiTrunEvents = new List<int[]>();

	private const int minMianQiRand = 100;

	private const int maxMianQiRand = 200;

	private const int maxDoTime = 10;

	/// <summary>
	/// Pending resource windfalls as (actor, resource kind, part, place), applied at the end of the
	/// pass.
	/// </summary>
	private List<int[]> getRActorId = new List<int[]>();

	/// <summary>
	/// Pending resource losses in the same layout as getRActorId.
	/// </summary>
	private List<int[]> loseRActorId = new List<int[]>();

	/// <summary>
	/// Records (actor, part, place, size) added on a 10% roll; cleared at the start of each pass.
	/// </summary>
	private List<int[]> getGongFaId = new List<int[]>();

	/// <summary>
	/// Places in the main part turned bad this pass; a non-empty list makes DoPeopleTrunChange
	/// redraw the world map.
	/// </summary>
	private List<int> needUpdatePlace = new List<int>();

	/// <summary>
	/// Living actors at the place being processed; replaced for each place.
	/// </summary>
	private List<int> baseActors = new List<int>();

	/// <summary>
	/// Dead actors (positive field 26) at the place being processed; replaced for each place.
	/// </summary>
	private List<int> dieActors = new List<int>();

	/// <summary>
	/// Summed mood deltas per actor for this pass.
	/// </summary>
	private Dictionary<int, int> actorMoodChange = new Dictionary<int, int>();

	/// <summary>
	/// Fame entries per actor for this pass.
	/// </summary>
	private Dictionary<int, List<int[]>> actorFameChange = new Dictionary<int, List<int[]>>();

	/// <summary>
	/// Pending moves per actor: part, place and follow target (0 for none).
	/// </summary>
	private Dictionary<int, int[]> actorNeedMove = new Dictionary<int, int[]>();

	/// <summary>
	/// Pending gang moves per actor: from gang, from level, to gang, to level.
	/// </summary>
	private Dictionary<int, List<int[]>> actorNeedChangeGong = new Dictionary<int, List<int[]>>();

	/// <summary>
	/// Pending gang-level changes per actor: gang, old level, new level.
	/// </summary>
	private Dictionary<int, int[]> actorNeedChangeGongLevel = new Dictionary<int, int[]>();

	/// <summary>
	/// Player events by type, then by asking actor, each a list of event arrays.
	/// </summary>
	private Dictionary<int, Dictionary<int, List<int[]>>> eventDate = new Dictionary<int, Dictionary<int, List<int[]>>>();

	/// <summary>
	/// Scratch map used only while choosing which friend to heal.
	/// </summary>
	private Dictionary<int, Dictionary<int, int>> needHealingActor = new Dictionary<int, Dictionary<int, int>>();

	/// <summary>
	/// Actors whose queued move is skipped this pass.
	/// </summary>
	private List<int> cantMoveActor = new List<int>();

	/// <summary>
	/// Actors excluded from player events this pass.
	/// </summary>
	private List<int> cantDoEventActor = new List<int>();

	/// <summary>
	/// Number of parts in xxPartIds at the end of the last pass.
	/// </summary>
	public int maxXXValue;
}
