// Draws a colour channel (a CanvasGroup) only inside its window's screen rectangle. WindowManager sets
// rect_min and rect_max each frame, in the level's global coordinates, which the game lays out in screen pixels.
shader_type canvas_item;

uniform vec2 rect_min;
uniform vec2 rect_max;
uniform sampler2D screen_texture : hint_screen_texture, repeat_disable, filter_nearest;

varying vec2 global_position;

void vertex() {
	global_position = (MODEL_MATRIX * vec4(VERTEX, 0.0, 1.0)).xy;
}

void fragment() {
	if (any(lessThan(global_position, rect_min)) || any(greaterThanEqual(global_position, rect_max))) {
		discard;
	}
	vec4 c = textureLod(screen_texture, SCREEN_UV, 0.0);
	if (c.a > 0.0001) {
		c.rgb /= c.a;
	}
	COLOR *= c;
}
