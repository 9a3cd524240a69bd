/*
 * Flags enum of window color channels, whose single bits combine with bitwise OR into color sets.
 */
using Godot;
using System;
using GameJam2026.scripts.config;
 

namespace GameJam2026.scripts.scenes;

[Flags]
public enum WindowColor
{
    Red = 1 << 0,      // 0b001 = 1
    Green = 1 << 1,    // 0b010 = 2
    Blue = 1 << 2,     // 0b100 = 4
    All = Red | Green | Blue  // 0b111 = 7
}
