/*
 * Declares the game start and end events as empty EventHelper subclasses.
 */
using UnityEngine;
using Cydalor.Core.Event;

public class GameStartedEvent : EventHelper<GameStartedEvent> { }

public class GameEndedEvent : EventHelper<GameEndedEvent> { }
