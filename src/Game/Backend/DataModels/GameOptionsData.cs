/*
 * Plain serializable container for the player's options: language, sound and music volumes, and
 * on/off flags for battery saving, notifications and shadows.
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
    public class GameOptionsData
    {
        public string ChosenLanguage = string.Empty;

        public float SfxVolume;

        public float MusicVolume;

        public bool CanSaveBattery;

        public bool CanNotify;

        public bool CanShowShadows;
    }
}
