/*
 * Splits one rectangular collision shape into a row of static bodies, each at most 32 units wide,
 * on the given physics layer, and adds them as children when the node enters the tree.
 */
using Godot;

namespace GameJam2026.scripts.utils;

[GlobalClass,Icon("res://assets/internal/fragment.png")]
public partial class FragmentedCollider : Node2D
{
	[Export] private CollisionShape2D _area;
	[Export] private int _layer;

	public override void _EnterTree()
	{
		var rect2 = _area.Shape.GetRect();
		// The strips start where the shape's rect does: the shape node's position plus the rect's offset.
		var start = _area.Position + rect2.Position;

		const int width = 32;
		float n = rect2.Size.X; 
		// A 100-wide rect gives strips at offsets 0, 32 and 64, each 32 wide, leaving n = 4 for
		// the final strip at offset 96.
		for (; n > width; n -= width)
		{
			AddChild(CreateBodyFromRect(new Rect2(start.X+rect2.Size.X-n,start.Y,width,rect2.Size.Y), _layer));
		}
		AddChild(CreateBodyFromRect(new Rect2(start.X+rect2.Size.X-n,start.Y,n,rect2.Size.Y), _layer));
	}

	static private StaticBody2D CreateBodyFromRect(Rect2 rect2, int layer)
	{
		var staticBody2D = new StaticBody2D
		{
			Position = rect2.Position,
			CollisionLayer = 0,
		};
		staticBody2D.SetCollisionLayerValue(layer, true);
		// Rectangle shapes are centred on their node, so offsetting by half the size puts the
		// strip's top-left corner at the body's position.
		var collisionShape = new CollisionShape2D
		{
			Position = rect2.Size / 2,
			Shape = new RectangleShape2D
			{
				Size = rect2.Size,
			}
		};

		staticBody2D.AddChild(collisionShape);

		return staticBody2D;
	}
}
