/// <summary>
/// Map variant whose locations are placed in the scene rather than generated. On every show it
/// swaps the artwork for locations 27 and 21 according to the MAPVZRIV and MAPPALMA story
/// variables.
/// </summary>
public class Map1 : Map 
{
	protected override void SetLocations()
	{
	}

	public override void Show(bool show, bool attenuate = true)
	{
		// Attenuation is forced on, whatever the caller passes.
		base.Show(show, true);
		
		if (show)
		{
			if (Main.instance.VariablesFind("MAPVZRIV".GetHashCode()))
			{
				GetControl("TRASH").Show(true, true);
				GetControl("LOC27b").Show(true, true);
				GetControl("LOC27a").Show(false, true);
			}
			else 
			{
				GetControl("LOC27a").Show(true, true);
				GetControl("TRASH").Show(false, true);
				GetControl("LOC27b").Show(false, true);
			}
			if (Main.instance.VariablesFind("MAPPALMA".GetHashCode()))
			{
				GetControl("PALM").Show(true, true);
				GetControl("LOC21b").Show(true, true);
				GetControl("LOC21a").Show(false, true);
			}
			else 
			{
				GetControl("LOC21a").Show(true, true);
				GetControl("PALM").Show(false, true);
				GetControl("LOC21b").Show(false, true);
			}
		}
	}
}
