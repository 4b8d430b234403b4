/*
 * Serializable holder for the player's age range, player name and guild name, with no logic.
 */
using System;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Game.Backend;
using UnityEngine;

namespace Game.Backend.DataModels
{
	[Serializable]
	public class PersonalData {
		public string AgeRange { get; set; }
		public string PlayerName;
		public string GuildName;
	}
}
