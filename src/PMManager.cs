/*
 * Builds NGUI interface panels from panel definitions loaded from resources, through a single
 * shared instance. File paths are queued with add_pm_json. initialize_pm_panels then loads each
 * definition and makes sure the UI root, camera and top-left anchor exist. It creates the panel
 * object and builds a tree of layouts and elements through add_component, update_layout and
 * update_element. Each built panel is registered with the StateManager as a State and starts
 * hidden. The atlas and shader are shared by every build, so set them before initializing panels.
 * Rebuilding reuses child objects and components found by name and type.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Backbone;
using System.Reflection;

public class PMManager
{
	/// <summary>
	/// Filled by the constructor's scene lookup or created by ensure_essential_setup. Panel objects
	/// are parented under panel_root.
	/// </summary>
	public GameObject root;
	public Camera cam;
	public GameObject panel_root;

	/// <summary>
	/// Fallback atlas returned by get_atlas when a component's atlas_name is not registered with
	/// PMAssetManager. Stays null until set_atlas is called.
	/// </summary>
	protected UIAtlas atlas;
	/// <summary>
	/// When non-null, assigned to every UITexture built for backgrounds, icons and click-me marks.
	/// When null, each texture keeps its own shader.
	/// </summary>
	protected Shader shader;

	/// <summary>
	/// Both maps are keyed by panel name. The first definition loaded under a name is kept, and
	/// later files with that name are skipped by initialize_pm_panel.
	/// </summary>
	public Dictionary<string, PMPanel> pm_panels = new Dictionary<string, PMPanel>();
	public Dictionary<string, GameObject> go_panels = new Dictionary<string, GameObject>();
	/// <summary>
	/// Consumed in insertion order by initialize_pm_panels and never cleared. A second run loads
	/// every file again, but names already registered are skipped.
	/// </summary>
	public List<string> json_pm_files = new List<string>();

	/// <summary>
	/// These names serve both to find existing scene objects and to name the ones
	/// ensure_essential_setup creates, so later lookups find what was created.
	/// </summary>
	protected string root_name = "UI Root (2D)";
	protected string camera_name = "UI Camera (2D)";
	protected string panel_root_name = "UI Panel Root (2D)";

	/// <summary>
	/// Looks up the three scene objects by name, once. Any that aren't found stay null until
	/// ensure_essential_setup creates them.
	/// </summary>
	private PMManager ()
	{
		if (root == null)
			root = GameObject.Find (root_name);
		if (cam == null)
		{
			// If the object with this name has no Camera component, GetComponent returns null and
			// cam stays unset.
			GameObject cam_object = GameObject.Find (camera_name);
			if (cam_object != null)
				cam = cam_object.GetComponent<Camera>();
		}
		if (panel_root == null)
			panel_root = GameObject.Find (panel_root_name);
	}
	
	/*** Singleton Code ***/
	protected static PMManager instance = null;
	/// <summary>
	/// Creates the instance on the first call, so the constructor's scene lookups run then rather
	/// than when the class loads.
	/// </summary>
	public static PMManager get_instance()
	{
		if (instance == null) {
			instance = new PMManager();
		}
		return instance;
	}

	/****/
	public void set_atlas(UIAtlas given_atlas)
	{
		atlas = given_atlas;
	}
	
	/****/
	public UIAtlas get_atlas(PMComponent comp)
	{
		if (PMAssetManager<UIAtlas>.get_instance().has_asset(comp.atlas_name))
		{
			return PMAssetManager<UIAtlas>.get_instance().get_asset(comp.atlas_name);
		}
		return this.atlas;

	}

	/// <summary>
	/// Uses the same registered-asset lookup for the font. Without a registered font_name, the
	/// localizer is called without a font argument.
	/// </summary>
	public void localize_label(PMComponent comp, GameObject label)
	{
		if (PMAssetManager<UIFont>.get_instance().has_asset (comp.font_name))
		{
			UIFont font = PMAssetManager<UIFont>.get_instance().get_asset(comp.font_name);
			LocalizerNGUI.get_instance().localize(label, true, true, font);
		}	
		else
		{
			LocalizerNGUI.get_instance().localize(label, true, true);
		}
	}

	public void set_shader(Shader given_shader)
	{
		this.shader = given_shader;
	}
	
	public Shader get_shader()
	{
		return this.shader;
	}

	/*** Additional Implemenation ***/
	public void add_pm_json(string path)
	{
		this.json_pm_files.Add (path);

	}
	
	/// <summary>
	/// Loads one panel definition and builds its objects, then localizes the whole panel. It then
	/// creates and registers its State with a view over the panel object and sets it inactive. A
	/// file whose panel name is already registered is still loaded from resources but is not built
	/// again.
	/// </summary>
	public void initialize_pm_panel(string json_pm_file)
	{
		PMPanel panel = simple_json.JsonFill.create_from_resource<PMPanel>(json_pm_file);
		if (pm_panels.ContainsKey(panel.name) == false)
		{
			// Both dictionaries are filled before the State type lookup, so a panel without a
			// matching class is still kept and can be rebuilt with reset_panel.
			this.pm_panels[panel.name] = panel;
			GameObject p = get_panel_object_with_filling_missing(panel);
			this.go_panels[panel.name] = p;
			LocalizerNGUI.get_instance().localize(p, true, true);

			// Panel names must match a State class name that Type.GetType can resolve, and that
			// class needs a constructor taking one string. A name that does not resolve leaves the
			// panel built with no state registered.
			System.Type ConcreteStateClass = System.Type.GetType(panel.name);
			if (ConcreteStateClass == null)
			{
				Debug.Log("state: " + panel.name + " is not found");
				return;
			}

			State state = System.Activator.CreateInstance(ConcreteStateClass, new object[]{panel.name}) as State;
			state.view = new ViewUnity(p);
			StateManager.get_instance().add_state(panel.name, state);
			// Every newly built panel is set inactive, so nothing shows until the StateManager
			// makes it active.
			StateManager.get_instance().set_panel_active_status(panel.name, false, 1.0f, true);
		}
	}
	
	public void initialize_pm_panels()
	{
		// Files are handled in the order they were queued. When two files share a panel name, the
		// earlier one wins.
		foreach (var file in this.json_pm_files)
		{
			this.initialize_pm_panel(file);
		}
	}
	
	/// <summary>
	/// Makes sure the root, camera and anchor exist, then gets or creates the panel object. It
	/// sizes the panel's root layout to fill the view and builds the whole component tree under it.
	/// </summary>
	public GameObject get_panel_object_with_filling_missing(PMPanel panel)
	{
		this.ensure_essential_setup();
		GameObject p = this.add_panel(panel.name, panel.depth);
		
		//For my case.
		float height = application.height;
		// The width follows the screen aspect at a fixed height. With height 1280 on a 1920x1080
		// screen, the width is 1280*1920/1080 ≈ 2275.6.
		float width = height * Screen.width / Screen.height;
		// Overrides any position and size the definition gave its root layout, so the root always
		// starts at the anchor's top-left corner.
		panel.layout.x = 0;
		panel.layout.y = 0;
		panel.layout.width = width;
		panel.layout.height = height;
		// update_layout copies panel_name down to every child, so each component carries its
		// panel's name.
		panel.layout.panel_name = panel.name;

		// reset_panel rebuilds with the same name and depth, so the root layout object always sits
		// at z 0.
		this.add_component(p, panel.layout, PMLayout.class_name + "_root", 0.0f);

		return p;
	}
	
	/// <summary>
	/// Rebuilds a panel from its stored definition: every child object is destroyed and the root
	/// layout is built again. Unknown names return without doing anything.
	/// </summary>
	public void reset_panel(string panel_name)
	{
		if (!this.pm_panels.ContainsKey(panel_name) || !this.go_panels.ContainsKey(panel_name))
			return;
		
		PMPanel panel = this.pm_panels[panel_name];
		GameObject p = this.go_panels[panel_name];
		foreach (Transform child in p.transform)
		{
			GameObject.Destroy(child.gameObject);
		}
		// The layout keeps the screen-fitted size written when the panel was first built; it is
		// not recalculated here.
		this.add_component(p, panel.layout, PMLayout.class_name + "_root", 0.0f);
	}
	
	/*** Helper Methods ***/
	#region Helper methods
	public void ensure_essential_setup()
	{
		if (root == null)
		{
			root = new GameObject(root_name);
			root.transform.position = new Vector3(0, -1000, -1000);

			UIRoot rt = root.AddComponent<UIRoot>();
			// With FixedSize and manual, minimum and maximum height all equal to
			// application.height, the UI uses the same virtual height that
			// get_panel_object_with_filling_missing lays panels out in.
			rt.scalingStyle = UIRoot.Scaling.FixedSize;
			rt.manualHeight = (int)application.height;
			rt.minimumHeight = (int)application.height;
			rt.maximumHeight = (int)application.height;
			

		}
		
		// Starting from -1, the created camera gets depth 0.
		float depth = -1.0f;
		if (cam == null)
		{
			cam = NGUITools.AddChild<Camera>(root);
			cam.depth = depth + 1.0f;
			cam.backgroundColor = new Color(0.0f, 0.0f, 0.0f);
			cam.orthographicSize = 1;
			cam.orthographic = true;
			cam.nearClipPlane = -100;
			cam.farClipPlane = 100;
			// Clearing only depth leaves whatever other cameras drew visible underneath the UI.
			cam.clearFlags = CameraClearFlags.Depth;
			cam.gameObject.AddComponent<UICamera>();
			cam.gameObject.name = camera_name;
		}
		
		if (panel_root == null)
		{
			// The anchor pins panel content to the top-left of the camera view. This is why
			// layouts place objects at negative y as values grow downward.
			UIAnchor anchor = NGUITools.AddChild<UIAnchor>(cam.gameObject);
			anchor.uiCamera = this.cam;
			anchor.side = UIAnchor.Side.TopLeft;
			this.panel_root = anchor.gameObject;
			this.panel_root.name = panel_root_name;
		}
	}

	/// <summary>
	/// Returns the existing child of that name unchanged, without reapplying depth. Otherwise it
	/// creates one with a UIPanel at local z equal to depth.
	/// </summary>
	protected GameObject add_panel(string panel_name, float depth = 0.0f)
	{
		Transform check = this.panel_root.transform.FindChild(panel_name);
		if (check != null)
		{
			return check.gameObject;
		}
		
		GameObject p = this.add_child_object(this.panel_root, panel_name);
		p.AddComponent<UIPanel>();
		
		p.transform.localPosition = new Vector3(0.0f, 0.0f, depth);
		return p;
	}
	
	/****/
	protected void add_component(GameObject parent, PMComponent component, string name, float depth)
	{
		GameObject child = this.add_child_object(parent, name);
		// x and y stay at the zero given by add_child_object; update_layout and update_element set
		// them afterwards.
		child.transform.localPosition = new Vector3(child.transform.localPosition.x, child.transform.localPosition.y, depth);
		
		switch (component.class_type)
		{
		case PMLayout.class_name:
			this.update_layout((PMLayout)component, child); 
			break;
		case PMElement.class_name:
			this.update_element((PMElement)component, child); 
			break;
		default:
			break;
		}
	}
	
	protected void add_component_if_missing(GameObject parent, PMComponent component)
	{
	}

	/****/
	#region update_layout
	public void update_layout(PMLayout comp, GameObject parent)
	{
		// The observer gets the binding names and the layout itself. A bind_model also registers
		// the layout in PMModelManager under that model name, and a later layout with the same
		// name replaces it.
		if (comp.bind_model != string.Empty || comp.bind_data != string.Empty)
		{
			var observer = this.add_component_if_missing<PMLayoutObserver>(parent);
			observer.bind_model = comp.bind_model;
			observer.bind_data = comp.bind_data;
			observer.layout = comp;

			if (comp.bind_model != string.Empty)
			{
				PMModelManager.get_instance().layouts[comp.bind_model] = comp;
			}
		}
		
		// The z given by add_component is saved before the position is overwritten, because child
		// depths and the background sprite depth are derived from it.
		float depth = parent.transform.localPosition.z;
		// Layout y grows downward while Unity's grows upward, so y is negated: a layout at y 200
		// is placed at -200.
		parent.transform.localPosition = new Vector3(comp.x,-comp.y, parent.transform.localPosition.z);
		
		PMModelManager pmm = PMModelManager.get_instance();
		// With bind_data, the children are rebuilt entirely from the bound value. A PMBindable
		// gives one child through its convert, and a generic list gives one child per item. Null
		// results are skipped. A null bound value leaves the list empty.
		if (comp.bind_data != string.Empty)
		{
			if (comp.children != null)
			{
				comp.children.Clear();
			}
			else
			{
				comp.children = new List<PMComponent>();
			}
			object bound = pmm.get_bindable_data(comp.bind_data);
			if (bound != null)
			{
				System.Type cls = bound.GetType();
				if (cls.IsSubclassOf(typeof(PMBindable)) )
				{
					PMBindable bindable = (PMBindable)bound;
					PMComponent child = bindable.convert(comp);
					if (child != null)
					{
						comp.children.Add(child);
					}
				}
				else if (cls.IsGenericType)
				{
					IList list = (IList)bound;
					if (list != null && list.Count > 0)
					{
						// The convert method is looked up once on the first item's runtime type
						// and then invoked on every item in the list.
						MethodInfo convert = list[0].GetType().GetMethod("convert");
						foreach (var item in list)
						{
							PMComponent child = (PMComponent)convert.Invoke(item, new object[] {comp});
							if (child != null)
							{
								comp.children.Add(child);
							}
						}
					}
				}
			}
		}
		
		UIPanel scroll = null;
		// The clip range is centred at (width/2, -height/2) because the layout's origin is its
		// top-left corner. A 400x300 layout clips (200,-150) with size 400x300. An unmatched
		// scroll_clipping keeps the panel's current clipping.
		if (comp.scrollable == true)
		{
			scroll = this.add_component_if_missing<UIPanel>(parent);
			
			switch (comp.scroll_clipping)
			{
			case "hard":
				scroll.clipping = UIDrawCall.Clipping.HardClip;
				break;
			case "soft":
				scroll.clipping = UIDrawCall.Clipping.SoftClip;
				break;
			case "alpha":
				scroll.clipping = UIDrawCall.Clipping.AlphaClip;
				break;
			}
			scroll.clipRange = new Vector4(comp.width/2, -comp.height/2, comp.width, comp.height);
			scroll.clipSoftness = new Vector2(comp.scroll_clip_softness[0], comp.scroll_clip_softness[1]);
			
			UIDraggablePanel draggable = this.add_component_if_missing<UIDraggablePanel>(parent);
			// Any scroll_direction other than "vertical" scrolls horizontally.
			if (comp.scroll_direction == "vertical")
				draggable.scale = new Vector3(0,1,0);
			else
				draggable.scale = new Vector3(1,0,0);
			
			draggable.momentumAmount = comp.scroll_momentum_amount;
			
			// The bar's room is taken from the content size. A vertical bar of size 20 on a
			// 400-wide layout leaves 380 for content and puts the bar at x 380. The size is given
			// back at the end of this method.
			if (comp.scrollable_scroll_bar == true)
			{
				//Add scroll bar	
				if (comp.scroll_direction == "vertical")
				{
					comp.width = comp.width - comp.scrollable_scroll_bar_size;
				}
				else
				{
					comp.height = comp.height - comp.scrollable_scroll_bar_size;
				}
				
				// The bar is a PMElement built on the spot and is never added to comp.children.
				PMElement bar = new PMElement();
				Debug.Log ("ScrollBar: " + comp.y.ToString());
				if (comp.scroll_direction == "vertical")
				{
					bar.x = comp.width;
					bar.y = comp.y;
					bar.width = comp.scrollable_scroll_bar_size;
					bar.height = comp.height;
					bar.scroll_bar_vertical = true;
				}
				else
				{
					bar.x = comp.x;
					bar.y = comp.height;
					bar.width = comp.width;
					bar.height = comp.scrollable_scroll_bar_size;
					bar.scroll_bar_vertical = false;
				}
				
				bar.scroll_bar = true;
				bar.button = false;
				bar.background = true;
				bar.background_sprite = "icon_button_grey";
				// The bar object is a sibling of the layout object, under the layout's parent, so
				// its position uses the layout's x and y in the parent's space. Its fixed name
				// lets a rebuild reuse it.
				GameObject g_bar = this.add_gameobject_if_missing(parent.transform.parent.gameObject, "_scroll_bar_object");
				this.update_element(bar, g_bar);
				
				if (comp.scroll_direction == "vertical")
				{
					// The bar's x is shifted by half its width because the element is centred on
					// its position. Width 20 at x 380 puts the centre at 390. y is negated like
					// the layout's own.
					g_bar.transform.localPosition = new Vector3(bar.x + bar.width / 2.0f, -bar.y, g_bar.transform.localPosition.z);
				}
				else
				{
					g_bar.transform.localPosition = new Vector3(bar.x, bar.y + bar.height / 2.0f, g_bar.transform.localPosition.z);
				}
				
				// update_element added this UIScrollBar because the bar has scroll_bar set. Here
				// it is linked to the draggable panel for the matching direction.
				UIScrollBar ui_scroll_bar = g_bar.GetComponent<UIScrollBar>();
				if (comp.scroll_direction == "vertical")
				{
					draggable.verticalScrollBar = ui_scroll_bar;
				}
				else
				{
					draggable.horizontalScrollBar = ui_scroll_bar;
				}
			}
		}
		
		// Each child is named by its type name plus index, such as PMElement3. It is built 10
		// units deeper than this layout. Children marked for evaluation take their rectangle from
		// comp.evaluate, which replaces their own geometry.
		if (comp.children != null)
		{
			// Destroy is deferred to the end of the frame, so the old children are detached before
			// the new ones are added under the same names.
			this.remove_children_object(parent);
			// Depth steps down per level: the root layout at z 0 puts its children at -10 and
			// their children at -20.
			float child_depth = depth - 10.0f;
			for (int i = 0; i < comp.children.Count; i++)
			{
				if (comp.children[i].evaluation)
				{
					Rect child_rect = comp.evaluate(i, comp.children[i]);
					comp.children[i].x = child_rect.x;
					comp.children[i].y = child_rect.y;
					comp.children[i].width = child_rect.width;
					comp.children[i].height = child_rect.height;
				}
				comp.children[i].panel_name = comp.panel_name;
				// Once set, draggable_contents is copied to every descendant of a scrollable
				// layout, so nested elements can drag the scroll panel.
				if (comp.scrollable || (comp.draggable_contents == true))
				{
					comp.children[i].draggable_contents = true;
				}
				comp.children[i].index = i;
				string name = comp.children[i].GetType().Name + i.ToString();
				this.add_component(parent, comp.children[i], name, child_depth);
			}
		}
		
		// An image path takes precedence over a sprite. Paths containing "http" are loaded through
		// a UITextureLoader, and others through Resources.Load. Layout backgrounds always use the
		// enabled colour.
		if (comp.background)
		{
			if (comp.background_image_path == "Textures/nofilter/ff_quest/images/progress_quest_base")
			{
				Debug.Log (comp.background_image_path);
			}
			GameObject background = this.add_gameobject_if_missing(parent, "_background");
			if (comp.background_image_path != string.Empty)
			{
				UITexture t = this.add_component_if_missing<UITexture>(background);
				if (this.shader != null)
				{
					t.shader = this.shader;
				}
				if (comp.background_image_path.Contains("http"))
				{
					this.load_www_texture(t, comp.background_image_path);
				}
				else
				{
					t.mainTexture = Resources.Load (comp.background_image_path) as Texture;
				}
				this.apply_color(t, true, comp.enabled_color, comp.disabled_color);
				if (comp.background_make_pixel_perfect)
				{
					t.MakePixelPerfect();
				}
			}
			else if (comp.background_sprite != string.Empty)
			{	
				UISprite s = this.add_component_if_missing<UISprite>(background);
				
				switch (comp.background_sprite_type)
				{
				case "sliced":
					s.type = UISprite.Type.Sliced;
					break;
				case "filled":
					s.type = UISprite.Type.Filled;
					break;
				case "tiled":
					s.type = UISprite.Type.Tiled;
					break;
				case "simple":
					s.type = UISprite.Type.Simple;
					break;
				}
				s.atlas = this.get_atlas(comp);
				s.spriteName = comp.background_sprite;
				// Sprite depth is the negated z: a layout at z -10 draws at depth 10 and its
				// children's layouts at depth 20, so nested content gets the higher depth.
				s.depth = (int)-depth;
				if (comp.background_make_pixel_perfect)
				{
					s.MakePixelPerfect();
				}
				this.apply_color(s, true, comp.enabled_color, comp.disabled_color);
				
			}
			
			// Scaling to the layout size is skipped when pixel-perfect, so the size set by
			// MakePixelPerfect is kept.
			if (comp.background_make_pixel_perfect == false)
				background.transform.localScale = new Vector3(comp.width, comp.height, 1.0f);

			// The parent already sits at (x, -y), so this reduces to (width/2, -height/2). A
			// 400x300 layout puts its background at (200,-150), the centre of the rectangle whose
			// top-left is the layout origin.
			background.transform.localPosition = new Vector3(comp.x + comp.width / 2.0f - parent.transform.localPosition.x, -comp.y - comp.height / 2.0f - parent.transform.localPosition.y, comp.background_depth_offset);
			
			if (comp.collider)
			{
				this.add_component_if_missing<BoxCollider>(background);
			}

			if (comp.draggable_contents == true)
			{
				this.add_component_if_missing<UIDragPanelContents>(background);
				this.add_component_if_missing<BoxCollider>(background);
			}
		}
		
		if (comp.tag != string.Empty)
		{
			PMTagManager.get_instance().add_tag(comp.tag, parent, comp);
		}

		if (comp.tweens != null)
		{
			foreach (var tween in comp.tweens)
			{
				// Layout tweens attach only once, tracked by is_attached. Effects and movies
				// attach again on every call.
				if (tween.is_attached == false)
				{
					tween.attach_to(parent);
				}
			}
		}
		
		if (comp.effects != null)
		{
			foreach (var effect in comp.effects)
			{
				effect.attach_to(parent);
			}
		}
		
		if (comp.movies != null)
		{
			foreach (var movie in comp.movies)
			{
				movie.attach_to(parent);
			}
		}

		// The room taken for the scroll bar is given back, so a rebuild starts from the full size.
		if (comp.scrollable == true && comp.scrollable_scroll_bar == true)
		{
			if (comp.scroll_direction == "vertical")
			{
				comp.width = comp.width + comp.scrollable_scroll_bar_size;
			}
			else
			{
				comp.height = comp.height + comp.scrollable_scroll_bar_size;
			}
		}
	}
	#endregion

	#region update_element
	/// <summary>
	/// Applies bound data to the element's fields first, so everything after builds from the bound
	/// values. It then gets or adds each visual part by name. Only the background, icon, locked,
	/// badge and click-me parts are removed when their flags are cleared; the label, checkbox and
	/// other parts stay as built.
	/// </summary>
	public void update_element(PMElement comp, GameObject parent)
	{
		if (comp.bind_data != string.Empty)
		{
			this.update_element_with_bind_data(comp);
		}
		
		// The element's own z is set to zero below, so its depth is taken from the layout object it
		// sits under.
		float depth = parent.transform.parent.localPosition.z;
		
		GameObject background = null;
		GameObject text = null;

		// A button gets a background object even without the background flag. With neither an
		// image path nor a sprite, the object is removed and background stays null, which also
		// stops UIButton from being added below.
		if (comp.background || comp.button)
		{
			background = this.add_gameobject_if_missing(parent, "_background");

			if (comp.background_image_path != string.Empty)
			{
				UITexture t = this.add_component_if_missing<UITexture>(background);
				if (this.shader != null)
				{
					t.shader = this.shader;
				}
				t.mainTexture = Resources.Load(comp.background_image_path) as Texture;
				// Element parts use disabled_color when button_enabled is false.
				this.apply_color(t, comp.button_enabled, comp.enabled_color, comp.disabled_color);
				if (comp.background_make_pixel_perfect)
				{
					t.MakePixelPerfect();
				}

				if (comp.background_make_pixel_perfect == false)
					background.transform.localScale = new Vector3(comp.width, comp.height, 1.0f);
				// The background stays at the element's origin, because the element object itself
				// is moved to its centre further down.
				background.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
				
			}
			else if (comp.background_sprite != string.Empty)
			{	
				UISprite s = this.add_component_if_missing<UISprite>(background);
				
				switch (comp.background_sprite_type)
				{
				case "sliced":
					s.type = UISprite.Type.Sliced;
					break;
				case "filled":
					s.type = UISprite.Type.Filled;
					break;
				case "tiled":
					s.type = UISprite.Type.Tiled;
					break;
				case "simple":
					s.type = UISprite.Type.Simple;
					break;
				}
				s.atlas = this.get_atlas(comp);
				s.spriteName = comp.background_sprite;
				s.depth = (int)-depth;
				this.apply_color(s, comp.button_enabled, comp.enabled_color, comp.disabled_color);
				
				if (comp.background_make_pixel_perfect)
				{
					s.MakePixelPerfect();
				}

				if (comp.background_make_pixel_perfect == false)
					background.transform.localScale = new Vector3(comp.width, comp.height, 1.0f);
				background.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);
			}
			else
			{	
				this.remove_child_object(parent, "_background");
				background = null;
			}
		}
		else
		{	
			this.remove_child_object(parent, "_background");
			background = null;
		}
		
		// input forces a label, because the input step below reads the UILabel from this object.
		if (comp.label || comp.label_text != string.Empty || comp.input)
		{
			text = this.add_gameobject_if_missing(parent, "_label");
			UILabel l = this.add_component_if_missing<UILabel>(text);
			//Position
			float icon_offset = 0.0f;
			if (comp.icon)
			{
				if (comp.icon_layout == "bottom")
				{
					icon_offset = comp.icon_size[1] / 2.0f;
				}
				else if (comp.icon_layout == "top")
				{
					icon_offset = -comp.icon_size[1] / 2.0f;
				}
			}
			
			// An unmatched label_align keeps the label's current pivot and position.
			switch (comp.label_align)
			{
			case "center":
				l.pivot = UIWidget.Pivot.Center;
				text.transform.localPosition = new Vector3(0.0f, icon_offset, comp.label_depth);
				break;
			case "left":
				l.pivot = UIWidget.Pivot.Left;
				// The label is pivoted at the element's left edge: a width of 200 places it at x
				// -100.
				text.transform.localPosition = new Vector3(-comp.width / 2.0f, icon_offset, comp.label_depth);
				break;
			case "right":
				l.pivot = UIWidget.Pivot.Right;
				text.transform.localPosition = new Vector3(comp.width / 2.0f, icon_offset, comp.label_depth);
				break;
			default:
				break;
			}
			l.lineWidth = comp.label_line_width;
			l.maxLineCount = comp.label_line_count;
			// With the layout at z -10 and label_depth -5, the label depth is 15.
			l.depth = (int)-(depth + comp.label_depth);
			
			if (comp.label_outline)
			{
				l.effectStyle = UILabel.Effect.Outline;
				l.effectColor = new Color(comp.label_outline_color[0], comp.label_outline_color[1], comp.label_outline_color[2], comp.label_outline_color[3]);
			}
			// Shadow is set after outline, so when both flags are on the label ends up with the
			// shadow.
			if (comp.label_shadow)
			{
				l.effectStyle = UILabel.Effect.Shadow;
				l.effectColor = new Color(comp.label_shadow_color[0], comp.label_shadow_color[1], comp.label_shadow_color[2], comp.label_shadow_color[3]);
			}
			l.color = new Color(comp.label_color[0], comp.label_color[1], comp.label_color[2], comp.label_color[3]);
			text.transform.localScale = new Vector3(comp.label_size, comp.label_size, 1.0f);
			l.text = comp.label_text;
			
			// Runs after the text is assigned, so localization acts on the final text.
			this.localize_label(comp, text);
		}
		
		
		if (comp.checkbox)
		{
			// The check sprite lives on its own child, while the UICheckbox goes on the element
			// object and points at it.
			GameObject check_box = this.add_gameobject_if_missing(parent, "_checkboux");
			UISprite s = this.add_component_if_missing<UISprite>(check_box);
			s.atlas = this.get_atlas(comp);
			s.type = UISprite.Type.Sliced;
			s.spriteName = comp.checkbox_sprite;
			this.apply_color(s, comp.button_enabled, comp.enabled_color, comp.disabled_color);
			UICheckbox cbox = this.add_component_if_missing<UICheckbox>(parent);
			cbox.checkSprite = s;
			check_box.transform.localScale = new Vector3(comp.checkbox_size, comp.checkbox_size, 1.0f);
		}
		
		if (comp.input)
		{
			// Reuses the label built above and starts the input with the label's text. The
			// collider covers the whole element.
			UIInput input = this.add_component_if_missing<UIInput>(parent);
			input.label = text.GetComponent<UILabel>();
			input.text = input.label.text;
			
			BoxCollider box = this.add_component_if_missing<BoxCollider>(parent);
			box.size = new Vector3(comp.width, comp.height, 1.0f);
		}
		
		// The "_foreground" name is shared with the slider and scroll-bar parts, so on one element
		// they configure the same sprite object. The atlas is only set when the sprite has none,
		// so a rebuilt element keeps its earlier atlas.
		if (comp.progress)
		{
			GameObject progress_bar = this.add_gameobject_if_missing(parent, "_foreground");
			
			UISprite s = this.add_component_if_missing<UISprite>(progress_bar);
			if (s.atlas == null)
			{
				s.atlas = this.get_atlas(comp);
			}
			s.type = UISprite.Type.Filled;
			// Horizontal is the default; it is replaced only when progress_direction matches one
			// of the cases.
			s.fillDirection = UISprite.FillDirection.Horizontal;
			switch (comp.progress_direction)
			{
			case "horizontal":
				s.fillDirection = UISprite.FillDirection.Horizontal;
				break;
			case "vertical":
				s.fillDirection = UISprite.FillDirection.Vertical;
				break;
			case "radial90":
				s.fillDirection = UISprite.FillDirection.Radial90;
				break;
			case "radial180":
				s.fillDirection = UISprite.FillDirection.Radial180;
				break;
			case "radial360":
				s.fillDirection = UISprite.FillDirection.Radial360;
				break;
			}
			s.spriteName = comp.progress_sprite;
			s.fillAmount = comp.progress_fill_amount;
			s.depth = (int)-(depth + comp.progress_depth);
			
			this.apply_color(s, comp.button_enabled, comp.progress_color, comp.disabled_color);
			
			progress_bar.transform.localScale = new Vector3(comp.progress_size[0], comp.progress_size[1], comp.progress_depth);

			// For other icon_layout values the bar stays at the origin set by add_child_object.
			if (comp.icon_layout == "bottom")
			{
				progress_bar.transform.localPosition = new Vector3(0, -comp.label_size / 2.0f, -1);
			}
			else if (comp.icon_layout == "top")
			{
				progress_bar.transform.localPosition = new Vector3(0, comp.label_size / 2.0f, -1);
			}
		}
		
		// The collider covers the whole element. UIButton is added only when a background exists,
		// because it tints that object. The scale, offset and sound components are always added,
		// enabled or disabled to match button_enabled.
		if (comp.button)
		{
			BoxCollider box = this.add_component_if_missing<BoxCollider>(parent);
			box.size = new Vector3(comp.width, comp.height, 1.0f);
			
			
			if (background != null)
			{
				UIButton button = this.add_component_if_missing<UIButton>(parent);
				button.tweenTarget = background;
				button.enabled = comp.button_enabled;
			}
			
			UIButtonScale button_scale = this.add_component_if_missing<UIButtonScale>(parent);
			button_scale.enabled = comp.button_enabled;
			UIButtonOffset button_offset = this.add_component_if_missing<UIButtonOffset>(parent);
			button_offset.enabled = comp.button_enabled;
			UIButtonSound button_sound = this.add_component_if_missing<UIButtonSound>(parent);
			button_sound.enabled = comp.button_enabled;
		}
		
		if (comp.slider)
		{
			GameObject foreground = this.add_gameobject_if_missing(parent, "_foreground");
			UISprite s_foreground = this.add_component_if_missing<UISprite>(foreground);
			s_foreground.type = UISprite.Type.Filled;
			s_foreground.fillDirection = UISprite.FillDirection.Horizontal;
			s_foreground.atlas = this.get_atlas(comp);
			s_foreground.spriteName = comp.slider_sprite_foreground;
			this.apply_color(s_foreground, comp.button_enabled, comp.enabled_color, comp.disabled_color);
			
			foreground.transform.localScale = new Vector3(comp.width, comp.height, 1.0f);
			
			GameObject handle_parent = this.add_gameobject_if_missing(parent, "_handle_parent");
			GameObject handle = this.add_gameobject_if_missing(handle_parent, "_handle");
			UISprite s_handle = this.add_component_if_missing<UISprite>(handle);
			s_handle.type = UISprite.Type.Sliced;
			s_handle.atlas = this.get_atlas(comp);
			s_handle.spriteName = comp.slider_sprite_handle;
			this.apply_color(s_handle, comp.button_enabled, comp.enabled_color, comp.disabled_color);
			
			handle.transform.localScale = new Vector3(comp.slider_sprite_handle_size, comp.slider_sprite_handle_size, 1.0f);
			// The handle's parent starts at the left edge, so a width of 200 puts it at x -100,
			// one unit in front.
			handle_parent.transform.localPosition = new Vector3(-comp.width / 2.0f, 0, -1);
			
			this.add_component_if_missing<BoxCollider>(handle);
			this.add_component_if_missing<UIButtonColor>(handle);
			this.add_component_if_missing<UIButtonScale>(handle);
			
			UISlider slider = this.add_component_if_missing<UISlider>(parent);
			slider.sliderValue = comp.slider_value;
			slider.foreground = foreground.transform;
			slider.thumb = handle.transform;
			// Slider events are sent to the element's own object.
			slider.eventReceiver = parent;
		}
		
		// Needs the background built above with a UISprite. The bar made by update_layout sets
		// background and a background sprite so this holds.
		if (comp.scroll_bar)
		{
			GameObject foreground = this.add_gameobject_if_missing(parent, "_foreground");
			UISprite s_foreground = this.add_component_if_missing<UISprite>(foreground);
			s_foreground.type = UISprite.Type.Filled;
			if (comp.scroll_bar_vertical)
			{
				s_foreground.fillDirection = UISprite.FillDirection.Vertical;
			}
			else
			{
				s_foreground.fillDirection = UISprite.FillDirection.Horizontal;
			}
			foreground.transform.localScale = new Vector3(100, 100, 100);
			s_foreground.atlas = this.get_atlas(comp);
			s_foreground.spriteName = comp.scroll_bar_sprite_foreground;
			
			BoxCollider foreground_box = this.add_component_if_missing<BoxCollider>(foreground);
			foreground_box.center = new Vector3(0.0f, -0.50f, 0.0f);
			this.add_component_if_missing<UIEventListener>(foreground);
			
			UIScrollBar scroll_bar = this.add_component_if_missing<UIScrollBar>(parent);
			scroll_bar.foreground = s_foreground;
			
			BoxCollider background_box = this.add_component_if_missing<BoxCollider>(background);
			background_box.center = new Vector3(0.0f, -0.50f, 0.0f);
			this.add_component_if_missing<UIEventListener>(background);
			scroll_bar.background = background.GetComponent<UISprite>();
			
			if (comp.scroll_bar_vertical)
			{
				scroll_bar.direction = UIScrollBar.Direction.Vertical;
			}
			else
			{
				scroll_bar.direction = UIScrollBar.Direction.Horizontal;
			}
		}
		
		// A sprite name gives a sliced sprite. Otherwise a texture is loaded from a URL, the fixed
		// default resource when the path is empty, or the given path. Either way the result is
		// made pixel-perfect, and its scale is then replaced unless icon_make_pixel_perfect is
		// set.
		if (comp.icon)
		{
			GameObject icon = this.add_gameobject_if_missing(parent, "_icon");
			if (comp.icon_sprite != string.Empty)
			{
				UISprite s = this.add_component_if_missing<UISprite>(icon);
				s.type = UISprite.Type.Sliced;
				s.atlas = this.get_atlas(comp);
				s.spriteName = comp.icon_sprite;
				s.depth = (int)-(depth + comp.icon_depth);
				s.MakePixelPerfect();
				this.apply_color(s, comp.button_enabled, comp.enabled_color, comp.disabled_color);
			}
			else
			{
				Debug.Log(comp.icon_sprite);
				UITexture t = this.add_component_if_missing<UITexture>(icon);
				if (this.shader != null)
				{
					t.shader = this.shader;
				}
				if (comp.icon_image_path.Contains("http"))
				{
					this.load_www_texture(t, comp.icon_image_path);
				}
				else if (comp.icon_image_path == string.Empty)
				{
					t.mainTexture = Resources.Load("nofilter/icon_person") as Texture;
				} 
				else
				{
					t.mainTexture = Resources.Load(comp.icon_image_path) as Texture;
				}
				this.apply_color(t, comp.button_enabled, comp.enabled_color, comp.disabled_color);
				t.MakePixelPerfect();
			}
			
			
			if (comp.icon_make_pixel_perfect)
			{
			}
			else
			{
				icon.transform.localScale = new Vector3(comp.icon_size[0], comp.icon_size[1], 1.0f);
			}
			// The icon sits half of label_size below or above the centre, on the side opposite the
			// label's offset.
			if (comp.icon_layout == "bottom")
			{
				icon.transform.localPosition = new Vector3(0, -comp.label_size / 2.0f, comp.icon_depth);
			}
			else if (comp.icon_layout == "top")
			{
				icon.transform.localPosition = new Vector3(0, comp.label_size / 2.0f, comp.icon_depth);
			}
			else
			{
				icon.transform.localPosition = new Vector3(0, 0, comp.icon_depth);
			}
		}
		else
		{
			this.remove_child_object(parent, "_icon");
		}
		
		this.add_locked(comp, parent, depth);
		this.add_badge(comp, parent, depth);

		// Moves the element to its centre in the layout's space, forcing z to 0. An element at x
		// 10, y 20 with size 200x50 is placed at (110,-45,0).
		parent.transform.localPosition = new Vector3(comp.x + comp.width / 2.0f, -comp.y - comp.height / 2.0f, 0.0f);
		// All three state values are copied whichever flag is set, and the component is active
		// only when the element is enabled.
		if (comp.navigate || comp.popup || comp.command)
		{
			StateChangeUnity state_change = this.add_component_if_missing<StateChangeUnity>(parent);
			state_change.NavigateState = comp.navigate_state;
			state_change.PopupState = comp.popup_state;
			state_change.CommandString = comp.command_string;
			state_change.active = comp.button_enabled;
		}
		
		// A bind_model registers the element in PMModelManager under that model name, and a later
		// element with the same name replaces it.
		if (comp.bind_model != string.Empty || comp.bind_data != string.Empty)
		{
			var observer = this.add_component_if_missing<PMElementObserver>(parent);
			observer.bind_model = comp.bind_model;
			observer.bind_data = comp.bind_data;
			observer.element = comp;

			if (comp.bind_model != string.Empty)
			{
				PMModelManager.get_instance().elements[comp.bind_model] = comp;
			}
		}

		if (comp.click_me)
		{
			GameObject click_me = this.add_gameobject_if_missing(parent, "_click_me");
			UITexture t = this.add_component_if_missing<UITexture>(click_me);
			if (this.shader != null)
			{
				t.shader = this.shader;
			}
			t.mainTexture = Resources.Load(comp.click_me_image_path) as Texture;
			t.MakePixelPerfect();

			// The mark starts at the element's top-left corner, far in front at z -3000. With a
			// 200x50 element it ping-pongs from (-100,25) to (-90,15) every 0.3 seconds.
			Vector3 pos = new Vector3(-comp.width / 2.0f, comp.height / 2.0f, -3000.0f);
			Vector3 move = pos + new Vector3(10.0f, -10.0f, 0.0f);

			click_me.transform.localPosition = pos;
			TweenPosition tween = this.add_component_if_missing<TweenPosition>(click_me);
			tween.method = UITweener.Method.EaseInOut;
			tween.style = UITweener.Style.PingPong;
			tween.from = pos;
			tween.to = move;
			tween.duration = 0.30f;
		} 
		else
		{
			this.remove_child_object(parent, "_click_me");
		}

		if (comp.tag != string.Empty)
		{
			PMTagManager.get_instance().add_tag(comp.tag, parent, comp);
		}
		
		if (comp.tweens != null)
		{
			foreach (var tween in comp.tweens)
			{
				tween.attach_to(parent);
			}
		}
		
		if (comp.effects != null)
		{
			foreach (var effect in comp.effects)
			{
				effect.attach_to(parent);
			}
		}
		
		if (comp.movies != null)
		{
			foreach (var movie in comp.movies)
			{
				movie.attach_to(parent);
			}
		}
		
		if (comp.draggable_contents == true)
		{
			this.add_component_if_missing<UIDragPanelContents>(parent);
		}
	}
	#endregion

	/****/
	#region update_element_sub
	public void add_locked(PMElement comp, GameObject parent, float depth)
	{
		if (comp.locked)
		{
			GameObject locked = this.add_gameobject_if_missing(parent, "_locked");
			if (comp.locked_sprite != string.Empty)
			{
				UISprite s = this.add_component_if_missing<UISprite>(locked);
				s.type = UISprite.Type.Sliced;
				s.atlas = this.get_atlas(comp);
				s.spriteName = comp.locked_sprite;
				s.depth = (int)-(depth + comp.locked_depth);
				locked.transform.localScale = new Vector3(comp.locked_size[0], comp.locked_size[1], 1.0f);
			}
			locked.transform.localPosition = new Vector3(comp.width / 2.0f - comp.locked_size[0] * 0.7f, -(comp.height / 2.0f - comp.locked_size[1] * 0.7f), comp.locked_depth);
			
		}
		else
		{
			this.remove_child_object(parent, "_locked");
		}
	}
	/// <summary>
	/// The badge shows only when enabled with a positive count, and counts of 100 or more show as
	/// "*". Sprite and label share the top-right corner. The label draws 5 depth units above the
	/// sprite: with z -10 and badge_depth -20 they get depths 30 and 35.
	/// </summary>
	public void add_badge(PMElement comp, GameObject parent, float depth)
	{
		if (comp.badge && comp.badge_count > 0)
		{
			GameObject badge_sprite = this.add_gameobject_if_missing(parent, "_badge_sprite");
			if (comp.badge_sprite != string.Empty)
			{
				UISprite s = this.add_component_if_missing<UISprite>(badge_sprite);
				s.type = UISprite.Type.Sliced;
				s.atlas = this.get_atlas(comp);
				s.spriteName = comp.badge_sprite;
				s.depth = (int)-(depth + comp.badge_depth);
				badge_sprite.transform.localScale = new Vector3(comp.badge_sprite_size[0], comp.badge_sprite_size[1], 1.0f);
			}
			
			GameObject badge_label = this.add_gameobject_if_missing(parent, "_badge_label");
			UILabel l = this.add_component_if_missing<UILabel>(badge_label);
			l.depth = (int)-(depth + comp.badge_depth - 5.0f);
			l.color = new Color(comp.badge_color[0], comp.badge_color[1], comp.badge_color[2], comp.badge_color[3]);
			if (comp.badge_count < 100)
			{
				l.text = comp.badge_count.ToString();
			}
			else
			{
				l.text = "*";
			}
			badge_label.transform.localScale = new Vector3(comp.badge_label_size, comp.badge_label_size, 1.0f);
			
			this.localize_label(comp, badge_label);
			
			badge_sprite.transform.localPosition = new Vector3(comp.width / 2.0f, comp.height / 2.0f,  comp.badge_depth);
			badge_label.transform.localPosition = new Vector3(comp.width / 2.0f, comp.height / 2.0f,  comp.badge_depth);
			
			// A scale tween is attached for each badge part on every call while the badge is
			// shown.
			PMTween.add_puni_tween("_badge_sprite", comp.badge_puni_duration, 0.0f).attach_scale_tween(parent);
			PMTween.add_puni_tween("_badge_label", comp.badge_puni_duration, 0.0f).attach_scale_tween(parent);
		} 
		else
		{
			this.remove_child_object(parent, "_badge_sprite");
			this.remove_child_object(parent, "_badge_label");
		}
	}
	#endregion

	/****/
	#region object management methods
	protected GameObject add_child_object(GameObject parent, string name = "Game Object")
	{
		// Always creates a new object under the parent, even when a child of that name exists,
		// with zero position and unit scale.
		return new GameObject()
		{
			transform =
			{
				parent = parent.transform,
				localPosition = Vector3.zero,
				localScale = Vector3.one,
			},
			name = name
		};
	}

	/// <summary>
	/// Destroy takes effect at the end of the frame. Until then, add_gameobject_if_missing in the
	/// same frame still finds and returns the old child.
	/// </summary>
	protected void remove_child_object(GameObject parent, string name)
	{
		GameObject child = this.get_child_object(parent, name);
		if (child != null)
		{
			GameObject.Destroy(child);
		}
	}

	public void remove_children_object(GameObject parent)
	{
		foreach (Transform child in parent.transform)
		{
			GameObject.Destroy(child.gameObject);
		}
		// Destroy waits for the end of the frame; detached, the old children are no longer found
		// by name, so what is added next under the same names is new.
		parent.transform.DetachChildren();
	}

	public GameObject get_child_object(GameObject parent, string name)
	{
		// Transform.FindChild searches only direct children, so names are unique per parent, not
		// per panel.
		Transform child = parent.transform.FindChild(name);
		if (child != null)
		{
			return child.gameObject;
		}
		return null;
	}

	/// <summary>
	/// Returns the existing component of type T or adds one, so each rebuild reconfigures the same
	/// components instead of stacking duplicates.
	/// </summary>
	public T add_component_if_missing<T>(GameObject obj) where T : Component
	{
		T component = obj.GetComponent<T>();
		if (component == null)
		{
			component = obj.AddComponent<T>();
		}
		return component;
	}
	
	/// <summary>
	/// The returned component is still the destroyed one, and it stays attached until the end of
	/// the frame.
	/// </summary>
	public T remove_component<T>(GameObject obj) where T : Component
	{
		T component = obj.GetComponent<T>();
		if (component != null)
		{
			GameObject.Destroy(component);
		}
		return component;
	}

	/// <summary>
	/// Reuses a direct child with this name or creates it. This is what lets repeated builds of one
	/// element keep its named parts.
	/// </summary>
	public GameObject add_gameobject_if_missing(GameObject parent, string name)
	{
		GameObject go = this.get_child_object(parent, name);
		if (go == null)
		{
			go = this.add_child_object(parent, name);
		}
		return go;
	}

	#endregion

	/****/
	#region 
	protected void load_www_texture(UITexture texture, string url)
	{
		// The loader lives on a new top-level object, not under the UI root, and is given the
		// target texture and URL.
		GameObject go = new GameObject("load_www_texture");
		UITextureLoader loader = go.AddComponent<UITextureLoader>();
		loader.ui_texture = texture;
		loader.url = url;
	}
	#endregion

	/****/
	protected void apply_color(UIWidget widget, bool enabled, List<float> enabled_color, List<float> disabled_color)
	{
		if (enabled)
		{
			widget.color = new Color(enabled_color[0], enabled_color[1], enabled_color[2], enabled_color[3]);
		}
		else
		{
			widget.color = new Color(disabled_color[0], disabled_color[1], disabled_color[2], disabled_color[3]);
		}
	}

	/// <summary>
	/// A non-null bound value updates only the first matching flag among slider, label and
	/// progress. A bool value also sets button_enabled. Float fields unbox directly, so the value
	/// must be a boxed float; an int or double throws InvalidCastException.
	/// </summary>
	protected void update_element_with_bind_data(PMElement comp)
	{
		object bound = PMModelManager.get_instance().get_bindable_data(comp.bind_data);
		if (bound != null)
		{
			if (comp.slider)
			{
				comp.slider_value = (float)bound;
			}
			else if (comp.label)
			{
				// Compares the type's short name, so only a value whose type is named String is
				// copied into the label text.
				if (bound.GetType().Name == "String")
				{
					comp.label_text = (string)bound;
				}
			}
			else if (comp.progress)
			{
				comp.progress_fill_amount = (float)bound;
			}
			
			if (bound.GetType() == typeof(bool))
			{
				comp.button_enabled = (bool)bound;
			}
		}
	}

	#endregion
}
