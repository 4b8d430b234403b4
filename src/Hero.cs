/*
 * Minimal serializable type that carries only a hero ID.
 */
using System;
using GameSparks.Api.Requests;
using GameSparks.Api.Responses;
using GameSparks.Core;
using Game.Backend;
using UnityEngine;

[Serializable]
public class Hero
{
    public int HeroID { get; set; }
}
