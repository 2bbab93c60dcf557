using System;

/// <summary>
/// Links a modifier descriptor to the object it came from and to that object's descriptor, so
/// modifiers can be created for the targets its path reaches.
/// </summary>
[Serializable]
public class SimulationObjectPropertyModifierProvider
{
	#region construction
	/// <summary>
	/// Initializes a new instance of the <see cref="SimulationObjectPropertyModifierProvider"/> class.
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="source">Source.</param>
	/// <param name="propertyModifierDescriptor">Property modifier descriptor.</param>
	/// <param name="descriptorSource">Descriptor source.</param>
	public SimulationObjectPropertyModifierProvider(int index, SimulationObject source, SimulationObjectPropertyModifierDescriptor propertyModifierDescriptor, SimulationObjectDescriptor descriptorSource)
	{
		Index = index;
		Source = source;
		PropertyModifierDescriptor = propertyModifierDescriptor;
		DescriptorSource = descriptorSource;
	}
	#endregion

	#region properties
	/// <summary>
	/// Gets or sets the index.
	/// </summary>
	/// <value>The index.</value>
	public int Index { get; set; }

	/// <summary>
	/// Gets or sets the property modifier descriptor.
	/// </summary>
	/// <value>The property modifier descriptor.</value>
	public SimulationObjectPropertyModifierDescriptor PropertyModifierDescriptor { get; set; }

	/// <summary>
	/// Gets or sets the descriptor source.
	/// </summary>
	/// <value>The descriptor source.</value>
	public SimulationObjectDescriptor DescriptorSource { get; set; }

	/// <summary>
	/// Gets the path.
	/// </summary>
	/// <value>The path.</value>
	public SimulationObjectPropertyPath Path
	{
		// Shares the descriptor's parsed path rather than holding a path of its own.
		get { return PropertyModifierDescriptor.Path; }
	}

	/// <summary>
	/// Gets or sets the source.
	/// </summary>
	/// <value>The source.</value>
	public SimulationObject Source { get; set; }
	#endregion

}
