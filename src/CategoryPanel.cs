using UnityEngine;

public class CategoryPanel : MonoBehaviour 
{
    //Este script esta en la categoria que sea ej: goldfish
    //Tiene la referencia al panel con el que debe interactuar, es decir al panel de tienda
    public EditIemsPanel panels;
	public EditIemsPanel.StoreItemCategory category;

	public void showPanel()
	{
		panels.SetStoreState(category);
	}
}
