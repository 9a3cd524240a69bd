/*
 * Holds one MessagePack-serialized setting, tint, stored under key 0 with default 0.03.
 */
using MessagePack;

namespace GameJam2026.scripts.config;

[MessagePackObject]
public class Configuration
{
    [Key(0)]
    public double tint { get; set; } = 0.03;
}
