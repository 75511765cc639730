/*
 * Converts layout values designed for a reference screen, 640 by 1136 unless given, into the
 * current screen's pixels. GUIScale holds the ratios of the screen size to that reference.
 * RectScale multiplies a rectangle by the width and height ratios, and FontSizeScale multiplies a
 * font size by one chosen ratio.
 */
using UnityEngine;

public class GUIScale {
	private float disp_w = 640;
	private float disp_h = 1136;
	private float scale_w;
	private float scale_h;
	private float scale_b;

	public GUIScale(){
		calcScale();
	}

	public GUIScale(float disp_w, float disp_h){
		this.disp_w = disp_w;
		this.disp_h = disp_h;
		calcScale();
	}

	public GUIScale(bool width, float value){
		// A value of 0 or less falls back to the reference width or height. For example, a
		// 1080-pixel-wide screen gives 1080/640 = 1.6875. This constructor fills only scale_b, so
		// scaleWidth and scaleHeight stay 0.
		value = (value > 0)? value : ((width)? disp_w : disp_h);
		scale_b = (width)? Screen.width/value : Screen.height/value;
	}

	public float displayWidth{
		get{ return disp_w; }
	}

	public float displayHeight{
		get{ return disp_h; }
	}

	public float scaleWidth{
		get{ return scale_w; }
	}

	public float scaleHeight{
		get{ return scale_h; }
	}

	public float scaleBase{
		get{ return scale_b; }
	}

	private void calcScale(){
		scale_w = Screen.width/disp_w;
		scale_h = Screen.height/disp_h;
	}
}

public class RectScale{
	private GUIScale scale;

	public float x;
	public float y;
	public float w;
	public float h;

	public RectScale(float x, float y, float w, float h){
		scale = new GUIScale();
		calcRect(x, y, w, h);
	}

	public RectScale(float x, float y, float w, float h, float disp_w, float disp_h){
		scale = new GUIScale(disp_w, disp_h);
		calcRect(x, y, w, h);
	}

	public Rect rect{
		get{ return new Rect(x, y, w, h); }
	}

	private void calcRect(float x, float y, float w, float h){
		this.x = x*scale.scaleWidth;
		this.y = y*scale.scaleHeight;
		this.w = w*scale.scaleWidth;
		this.h = h*scale.scaleHeight;
	}
}

public class FontSizeScale{
	private GUIScale scale;

	public float size;

	public static float sizeDef{
		get{ return 20; }
	}

	public FontSizeScale(){
		// The default size of 20 is scaled by screen width, giving 33.75 on a 1080-pixel-wide
		// screen.
		calcSize(sizeDef, true, 0);
	}

	public FontSizeScale(float size){
		calcSize(size, true, 0);
	}

	public FontSizeScale(float size, bool width, float value){
		calcSize(size, width, value);
	}

	private void calcSize(float size, bool width, float value){
		scale = new GUIScale(width, value);
		this.size = size*scale.scaleBase;
	}
}
