/*
 * Steam variant of HostButton that adds no members of its own.
 */
using UnityEngine;

public class SteamHostButton : HostButton{}
