/*
 * Declares an ad system class with no fields or methods.
 */
using GameEvents;
using UnityEngine;


public class ZAdSystem
{
}
