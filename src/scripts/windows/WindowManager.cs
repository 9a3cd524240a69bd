/*
 * Opens a separate unresizable OS window for one colour, sized by the scene's world scale, holding
 * a camera and a canvas layer with a colour tint and a black overlay. Each frame it syncs the tint
 * alpha from configuration, moves the camera to the window's screen position, passes that
 * rectangle to the matching colour shader, forces windowed mode back and, while focused, moves the
 * window with IJKL. Left-mouse dragging also moves it, clamped to the usable screen. The overlay
 * fades on the scene start and end events and flashes on Hit.
 */
using Godot;
using GameJam2026.scripts.config;
using GameJam2026.scripts.scenes;

namespace GameJam2026.scripts.windows;

[GlobalClass, ScriptPath("res://scripts/windows/WindowManager.cs")]
public partial class WindowManager : Godot.Node2D
{
    /// <summary>
    /// _EnterTree opens the window and assigns the camera, config, tint and overlay; until then
    /// _Process and _Input do nothing.
    /// </summary>
    private Camera2D _camera2D;
    private Configuration _config;
    /// <summary>
    /// Cursor position minus window position at press time, so the grabbed point stays under the
    /// cursor while dragging.
    /// </summary>
    private Vector2I _dragOffset;
    private Vector2 _scaledBounds;
    private Vector2 _sceneGlobalPos;
    /// <summary>
    /// Must be assigned before _EnterTree; its Position, scaled by WindowScale, gives the window's
    /// starting offset.
    /// </summary>
    public ReferenceRect DefaultRect;
    public bool IsDragging = false;
    [Export]
    public float KeyboardMoveSpeed = 800f;
    public ColorRect Overlay;

    [Export]
    public SceneManager SceneManager;

    private ColorRect tint;
    /// <summary>
    /// Last applied tint alpha, compared each frame so the colour is rewritten only when the
    /// setting changes by more than 0.001.
    /// </summary>
    private float tintIntensity;
    public Window Window;

    [Export]
    public WindowColor WindowColor;

    public float WindowScale => SceneManager.Scene.WorldScale;
    /// <summary>
    /// Base size 1000 by 700, scaled and truncated; at a WindowScale of 0.5 the window is 500 by
    /// 350.
    /// </summary>
    private Vector2I WindowSize => new((int)(WindowScale * 1000f), (int)(WindowScale * 700f));

    /// <summary>
    /// Maps the enum to a packed RGBA colour used as the tint's Modulate; any other value gives
    /// opaque white.
    /// </summary>
    private Color WindowColorToColor(WindowColor windowColor)
    {
        switch (windowColor)
        {
            case WindowColor.Red:
                return new Color(0x960C0CFFu);
            case WindowColor.Green:
                return new Color(0x04A30FFFu);
            case WindowColor.Blue:
                return new Color(0x041CA3FFu);
        }

        return new Color(1, 1, 1, 1);
    }

    /// <summary>
    /// Opens the window at the screen position of its colour's default rect, placed as the
    /// SceneInstance is, with the camera, the tint and the overlay, which is black until the scene
    /// starts.
    /// </summary>
    public override void _EnterTree()
    {
        _config = ConfigurationManager.Load();
        _sceneGlobalPos = SceneManager.Scene.Template.SceneGlobalPos;
        _camera2D = new Camera2D { AnchorMode = Camera2D.AnchorModeEnum.FixedTopLeft };
        // The tint starts white with zero alpha, so its Modulate colour shows only once _Process
        // raises the alpha to the configured value.
        tint = new ColorRect { Size = WindowSize, Color = new Color(1, 1, 1, 0), Modulate = WindowColorToColor(WindowColor) };
        Overlay = new ColorRect { Size = WindowSize, Color = new Color(0, 0, 0, 1) };
        var layer = new CanvasLayer();
        layer.AddChild(tint);
        layer.AddChild(Overlay);
        Window = new Window
        {
            Size = WindowSize,
            Unresizable = true,
            Position = (Vector2I)(DefaultRect.Position * WindowScale + _sceneGlobalPos)
        };
        Window.AddChild(_camera2D);
        Window.AddChild(layer);
        AddChild(Window);
        // Scene start fades the overlay clear and scene end fades it back to black, each over the
        // duration the event passes.
        SceneManager.SceneStart += FadeOut;
        SceneManager.SceneEnd += FadeIn;
    }

    public override void _Process(double delta)
    {
        if (Window == null || _camera2D == null)
        {
            return;
        }

        if (Mathf.Abs((float)_config.tint - tintIntensity) > 0.001)
        {
            tintIntensity = (float)_config.tint;
            tint.Color = new Color(1, 1, 1, tintIntensity);
        }

        // The camera's top-left anchor follows the window's screen position, so the window shows
        // the part of the world beneath it.
        _camera2D.Position = DisplayServer.WindowGetPosition(Window.GetWindowId());
        var shader = WindowColor switch
        {
            WindowColor.Red => SceneManager?.Scene?.RedShader,
            WindowColor.Green => SceneManager?.Scene?.GreenShader,
            WindowColor.Blue => SceneManager?.Scene?.BlueShader,
            _ => null
        };
        
        // The shader gets the window's screen rectangle from rect_min to rect_min plus WindowSize;
        // with no scene or no matching shader nothing is set.
        shader?.SetShaderParameter("rect_min", _camera2D.Position);
        shader?.SetShaderParameter("rect_max", _camera2D.Position + WindowSize);

        var windowMode = DisplayServer.WindowGetMode(Window.GetWindowId());

        // Any mode other than windowed is reverted and the size restored.
        if (windowMode != DisplayServer.WindowMode.Windowed)
        {
            DisplayServer.WindowSetMode(DisplayServer.WindowMode.Windowed, Window.GetWindowId());
            GD.Print("Bonk!");
            Window.Unresizable = true;
            Window.Size = WindowSize;
        }

        if (Window.HasFocus())
        {
            HandleKeyboardMovement(delta);
        }
    }

    /// <summary>
    /// Keeps the whole window inside its current screen's usable rect; with that rect at 0,0 sized
    /// 1920 by 1040 and a 1000 by 700 window, X stays in 0..920 and Y in 0..340.
    /// </summary>
    private Vector2I ClampWindowPosition(Vector2I desiredPos)
    {
        var screen = DisplayServer.ScreenGetUsableRect(Window.CurrentScreen);

        // Screen bounds
        var minX = screen.Position.X;
        var minY = screen.Position.Y;

        var maxX = screen.End.X - Window.Size.X;
        var maxY = screen.End.Y - Window.Size.Y;

        desiredPos.X = Mathf.Clamp(desiredPos.X, minX, maxX);
        desiredPos.Y = Mathf.Clamp(desiredPos.Y, minY, maxY);

        return desiredPos;
    }

    /// <summary>
    /// Opposite keys cancel out, and diagonals are normalized so speed is the same in every
    /// direction.
    /// </summary>
    private void HandleKeyboardMovement(double delta)
    {
        var direction = Vector2.Zero;

        if (Input.IsPhysicalKeyPressed(Key.J))
        {
            direction.X -= 1;
        }

        if (Input.IsPhysicalKeyPressed(Key.L))
        {
            direction.X += 1;
        }

        if (Input.IsPhysicalKeyPressed(Key.I))
        {
            direction.Y -= 1;
        }

        if (Input.IsPhysicalKeyPressed(Key.K))
        {
            direction.Y += 1;
        }

        if (direction != Vector2.Zero)
        {
            direction = direction.Normalized();
            // The step is truncated to whole pixels; at 800 per second and a delta of 0.016, a
            // diagonal moves about 9.05 per axis and becomes 9.
            var newPos = Window.Position + (Vector2I)(direction * KeyboardMoveSpeed * (float)delta);
            Window.Position = ClampWindowPosition(newPos);
        }
    }

    public override void _Input(InputEvent @event)
    {
        if (Window == null)
        {
            return;
        }

        // A left press inside the window's screen rect starts a drag; a left release anywhere ends
        // it.
        if (@event is InputEventMouseButton mouseEvent && mouseEvent.ButtonIndex == MouseButton.Left)
        {
            if (mouseEvent.Pressed)
            {
                var globalMousePos = DisplayServer.MouseGetPosition();
                var windowRect = new Rect2I(Window.Position, Window.Size);

                if (windowRect.HasPoint(globalMousePos))
                {
                    IsDragging = true;
                    _dragOffset = globalMousePos - Window.Position;
                }
            }
            else
            {
                IsDragging = false;
            }
        }
        else if (@event is InputEventMouseMotion && IsDragging)
        {
            var newPos = DisplayServer.MouseGetPosition() - _dragOffset;
            Window.Position = ClampWindowPosition(newPos);
        }
    }

    /// <summary>
    /// The two tweeners run one after another: to 0.7 alpha in 0.1 seconds, then back to clear in
    /// 0.4 seconds.
    /// </summary>
    public void Hit()
    {
        var tween = CreateTween()
            .SetEase(Tween.EaseType.Out)
            .SetTrans(Tween.TransitionType.Quad);

        tween.TweenProperty(Overlay, "color", new Color(0, 0, 0, 0.7f), 0.1f);
        tween.TweenProperty(Overlay, "color", new Color(0, 0, 0, 0), 0.4f);
    }

    private void FadeOut(float duration)
    {
        var tween = CreateTween().SetParallel()
            .SetEase(Tween.EaseType.Out)
            .SetTrans(Tween.TransitionType.Quad);

        tween.TweenProperty(Overlay, "color", new Color(0, 0, 0, 0), duration);
    }

    private void FadeIn(float duration)
    {
        var tween = CreateTween().SetParallel()
            .SetEase(Tween.EaseType.Out)
            .SetTrans(Tween.TransitionType.Quad);

        tween.TweenProperty(Overlay, "color", new Color(0, 0, 0, 1), duration);
    }
}
