/*
 * Builds a 2D platformer character in code and moves it each physics frame. Gravity, jumping and
 * clamped sideways acceleration all scale with the scene manager's WorldScale. Each frame also
 * updates the sprite and sounds, then rebuilds the collision mask from the coloured window
 * rectangles the player overlaps. Staying outside every window starts warning flashes that come
 * faster over time, and after five seconds the scene ends. Position and velocity are broadcast
 * each frame through PlayerUpdated.
 */
using Godot;
using GameJam2026.scripts.scenes;
using System;

namespace GameJam2026.scripts.player;

public partial class PhysicsPlayer : CharacterBody2D
{
    /// <summary>
    /// Supplies WorldScale, window bounding boxes, Windows and EndScene.
    /// </summary>
    private readonly SceneManager _sceneManager;
    /// <summary>
    /// Negative because Godot's Y axis points down.
    /// </summary>
    public const float JumpVelocity = -800.0f;
    public const float SidewaysAcceleration = 3000.0f;
    public const float StopSidewaysAcceleration = 3000;
    public const float MaxSidewaysSpeed = 300;

    private AudioStreamPlayer jumpSound;
    private AudioStreamPlayer landSound;
    private AudioStreamPlayer walkSound;
    private AudioStreamPlayer hitSound;

    /// <summary>
    /// Counts consecutive physics frames off the floor. It drives the landing sound and lets
    /// walking sound survive brief gaps.
    /// </summary>
    private int framesOffFloor = 0;
    /// <summary>
    /// Ensures EndScene is queued only once per suffocation.
    /// </summary>
    private bool alreadyKilled;
    private CollisionShape2D _collisionShape2D;
    private AnimatedSprite2D _sprite;

    public DateTime LastFlashTime; 
    public DateTime LastTimeInWindow;
    public bool Locked = false;
    [Signal]
    public delegate void PlayerUpdatedEventHandler(Vector2 position, Vector2 velocity);

    /// <summary>
    /// Children are created here but only attached in _EnterTree.
    /// </summary>
    public PhysicsPlayer(SceneManager sceneManager)
    {
        _sceneManager = sceneManager;
        _collisionShape2D = new CollisionShape2D()
        {
            Shape = new RectangleShape2D
            {
                Size = new Vector2(80, 80)
            },
            Position = new Vector2(0, 0)
        };
        _sprite = new AnimatedSprite2D
        {
            SpriteFrames = GD.Load<SpriteFrames>("res://assets/Player/player_animation.tres"),
            Autoplay = "default",
            Position = new Vector2(0, 0),
            TextureFilter = CanvasItem.TextureFilterEnum.Nearest,
            Scale = new Vector2(5, 5)
        };
    }

    public override void _EnterTree()
    {
        Name = "player";
        AddChild(_collisionShape2D);
        AddChild(_sprite);
        // Starts the suffocation timer on entering the tree. LastFlashTime stays at its default,
        // so the first frame outside a window flashes at once.
        LastTimeInWindow = DateTime.Now;
        jumpSound = new AudioStreamPlayer()
        {
            Stream = GD.Load<AudioStream>("res://assets/sounds/jumping.ogg")
        };
        landSound = new AudioStreamPlayer()
        {
            Stream = GD.Load<AudioStream>("res://assets/sounds/landing.ogg")
        };
        walkSound = new AudioStreamPlayer()
        {
            Stream = GD.Load<AudioStream>("res://assets/sounds/walking.ogg")
        };
        hitSound = new AudioStreamPlayer()
        {
            Stream = GD.Load<AudioStream>("res://assets/sounds/warning.ogg")
        };
        alreadyKilled = false;
        walkSound.SetBus("SFX");
        jumpSound.SetBus("SFX");
        landSound.SetBus("SFX");
        hitSound.SetBus("SFX");
        AddChild(walkSound);
        AddChild(jumpSound);
        AddChild(landSound);
        AddChild(hitSound);
    }

    public override void _Ready()
    {
        
    }

    public override void _PhysicsProcess(double delta)
    {
        var velocity = Velocity;
        var onFloor = IsOnFloor();
        // framesOffFloor still holds last frame's count here, so this fires only on the first
        // grounded frame.
        if (onFloor && framesOffFloor > 0)
        {
            landSound.Play();
        }
        // Add the gravity.
        if (!onFloor)
        {
            velocity += GetGravity() * (float)delta;
        }

        // Handle Jump.
        if (Input.IsActionJustPressed("playerJump") && IsOnFloor())
        {
            // Jump height grows with velocity squared, so sqrt scaling makes height proportional
            // to WorldScale: at scale 4 velocity is -1600 and height is four times larger.
            velocity.Y = JumpVelocity * Mathf.Sqrt(_sceneManager.Scene.WorldScale);
            jumpSound.Play();
        }

        // Only the X component is used below.
        var inputVector = Input.GetVector("playerLeft","playerRight","playerJump","playerDown");

        // Get the input direction and handle the movement/deceleration.
        if (inputVector != Vector2.Zero && !Locked)
        {
            // At scale 1 and delta 1/60, each frame adds 50, so from rest the 300 cap is reached
            // in 6 frames.
            velocity.X = Math.Min(
                Math.Max(
                    -MaxSidewaysSpeed*_sceneManager.Scene.WorldScale,
                    velocity.X + inputVector.X*SidewaysAcceleration*_sceneManager.Scene.WorldScale*(float)delta
                ),
                MaxSidewaysSpeed*_sceneManager.Scene.WorldScale
            );
        }
        else
        {
            // With no input or while Locked, the player brakes by 50 per frame at scale 1, so
            // stopping from 300 takes 6 frames.
            velocity.X = Mathf.MoveToward(Velocity.X, 0, StopSidewaysAcceleration*_sceneManager.Scene.WorldScale*(float)delta);
        }

        // We need to play the walking sound
        if (framesOffFloor<5 && velocity.X != 0)
        {
            if (!walkSound.Playing)
            {
                walkSound.Play();
            }
        }
        else
        {
            walkSound.Stop();
        }
        Velocity = velocity;
        MoveAndSlide();
        // Keeps the previous facing when horizontal velocity is zero.
        _sprite.FlipH = velocity.X switch { < 0 => true, > 0 => false, _ => _sprite.FlipH };
        if (velocity.X != 0)
        {
            _sprite.Animation = "walk";
        }
        else
        {
            _sprite.Animation = "default";
        }

        if (onFloor)
        {
            framesOffFloor = 0;
        }
        else
        {
            framesOffFloor += 1;
        }
        SelectCorrectMask();
        // Sends the position after moving, together with the pre-slide velocity.
        EmitSignalPlayerUpdated(GlobalPosition, velocity);
        
        
        if (Input.IsActionJustPressed("reset"))
        {
            // Deferred, so the scene ends after this physics callback rather than inside it.
            _sceneManager.CallDeferred(SceneManager.MethodName.EndScene, false);
        }
    }

    private void SelectCorrectMask()
    {
        var windows = _sceneManager.GetWindowBoundingBoxes();
        // The mask is rebuilt from scratch each frame; layer 1 is always on.
        CollisionMask = 0;
        SetCollisionMaskValue(1,true);
        var shapeScale = _collisionShape2D.GlobalScale;
        var box = _collisionShape2D.Shape.GetRect();
        // The shape's rect is centred on its origin, so offsetting by its scaled position gives a
        // world-space box.
        var shapeSize = box.Size * shapeScale;
        var shapePosition = _collisionShape2D.GlobalPosition + box.Position * shapeScale;
        var boundingBox = new Rect2(shapePosition, shapeSize);
        // Overlapping windows of different colours enable several layers at once.
        foreach (var (area, color) in windows)
        {
            if (!IsInBounds(area,boundingBox)) continue;
            switch (color)
            {
                case WindowColor.Red:
                    SetCollisionMaskValue(2,true);
                    break;
                case WindowColor.Green:
                    SetCollisionMaskValue(3,true);
                    break;
                case WindowColor.Blue:
                    SetCollisionMaskValue(4,true);
                    break;
            }
        }

        // Being inside any coloured window resets both timers.
        if (GetCollisionMaskValue(2) || GetCollisionMaskValue(3) || GetCollisionMaskValue(4))
        {
            LastTimeInWindow = DateTime.Now;
            LastFlashTime = DateTime.Now;
        }
        else
        {
            if (!alreadyKilled && ((DateTime.Now - LastTimeInWindow).TotalMilliseconds > 5000))
            {
                GD.Print("Suffocated");
                alreadyKilled = true;
                _sceneManager.CallDeferred(SceneManager.MethodName.EndScene, false);
            }
        }
        
        // The interval is max(1000 − outsideMs/5, 50) ms: 1000 on leaving a window, 500 after 2500
        // ms outside, and the 50 floor from 4750 ms.
        if ((DateTime.Now - LastFlashTime).TotalMilliseconds > Math.Max(1000 - (DateTime.Now - LastTimeInWindow).TotalMilliseconds/5, 50))
        {
            // When Windows is null only the sound plays.
            _sceneManager.Windows?.Hit();
            hitSound.Play();
            LastFlashTime = DateTime.Now;
        }
    }
    
    
    /// <summary>
    /// The float box is converted to integer coordinates before the overlap test.
    /// </summary>
    private static bool IsInBounds(Rect2I bounds, Rect2 boundingBox)
    {
        return bounds.Intersects((Rect2I)boundingBox);
    }

}
