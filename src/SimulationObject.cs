/*
 * Models a tree of simulated objects, each holding tags, descriptors, child objects and numeric
 * properties whose values come from ordered modifier chains. Adding a descriptor creates its
 * properties and sends each of its modifier descriptors along a path through the tree: BubbleUp
 * climbs to parents, BubbleDown descends into children matching tags, and where a path ends the
 * modifier is attached to the target property. Along the way ascending and descending providers
 * are recorded on visited objects, so children, descriptors or parents added later can replay
 * pending modifiers, and removals walk the same paths in removal mode. UpdateProperties and
 * RefreshProperties then recompute values, children first, through one shared context.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class SimulationObject
{
	/// <summary>
	/// Shared by every property computation of this object: Reset with a property, passed by ref to
	/// each modifier's Process, then read for the result.
	/// </summary>
	public SimulationObjectContext context;

	public SimulationObject(string name)
	{
		this.Name = name;
		context = new SimulationObjectContext(this);
	}

	public SimulationObject(string name, SimulationObjectDescriptor descriptor)
	{
		this.Name = name;

		if(descriptor != null)
		{
			// The tag is added again in AddDescriptor; Tags holds it once, so removing the
			// descriptor removes the tag.
			Tags.AddTag(descriptor.Name);
			this.AddDescriptor(descriptor);
		}

		context = new SimulationObjectContext(this);
	}

	public List<SimulationObjectDescriptor> Descriptors { get { return this.descriptors; } }
	
	public List<SimulationObjectPropertyModifierProvider> AscendingProviders { get { return ascendingPropertyModifierProviders; } }
	public List<SimulationObjectPropertyModifierProvider> DescendingProviders { get { return descendingPropertyModifierProviders; } }

	public StaticString Name { get { return name; } private set { name = value; } }

	public List<SimulationObject> Objects { get { return this.objects; } }

	public SimulationObject Parent { get; private set; }

	public Tags Tags { get { return this.tags; } }

	public List<SimulationObjectProperty> Properties { get { return this.properties; } }

	internal List<SimulationObjectPropertyModifierProvider> AscendingPropertyModifierProviders { get { return ascendingPropertyModifierProviders; } }
	internal List<SimulationObjectPropertyModifierProvider> DescendingPropertyModifierProviders { get { return descendingPropertyModifierProviders; } }

	/// <summary>
	/// Does nothing for null or an object already among this object's children; a child with
	/// another parent is detached first, which withdraws the modifiers exchanged with that parent.
	/// </summary>
	public void AddObject(SimulationObject other)
	{
		if (other == null) { return; }
		if (objects.Contains(other)) { return; }

		// Remove the object from it's parent if needed
		if(other.Parent != null)
		{
			other.Parent.RemoveObject(other);
		}

		// The child's providers are read from a copy, since the calls below change its list.
		List<SimulationObjectPropertyModifierProvider> providers = new List<SimulationObjectPropertyModifierProvider>(other.AscendingPropertyModifierProviders);
		foreach (SimulationObjectPropertyModifierProvider provider in providers)
		{
			// Root-step providers are taken off the child while it has no parent, so their
			// registration and the modifiers they placed are withdrawn before the walk is redone
			// from the new root below.
			if (provider.Path[provider.Index] == SimulationObjectPropertyPath.Root)
			{
				other.RemoveModifierDescriptorWithPath(provider.Index, provider.PropertyModifierDescriptor, provider.Source, provider.DescriptorSource);
			}
		}

		// add the object to the hierarchy
		objects.Add(other);
		other.Parent = this;

		// This object's descending providers continue their paths into the new child from their
		// stored index, so modifiers aimed at descendants reach it and its subtree.
		foreach (SimulationObjectPropertyModifierProvider provider in DescendingPropertyModifierProviders)
		{
			other.AddModifierDescriptorWithPath(provider.Index, provider.PropertyModifierDescriptor, provider.Source, provider.DescriptorSource);
		}

		// Providers coming up from the child are replayed here so they can keep climbing past this
		// object; root-bound ones, taken off the child above, are replayed from the child so it
		// holds them again.
		foreach (SimulationObjectPropertyModifierProvider provider in providers)
		{
			SimulationObject replayFrom = provider.Path[provider.Index] == SimulationObjectPropertyPath.Root ? other : this;
			replayFrom.AddModifierDescriptorWithPath(provider.Index, provider.PropertyModifierDescriptor, provider.Source, provider.DescriptorSource);
		}
	}

	public void AddObjects(IEnumerable<SimulationObject> objects)
	{
		foreach (SimulationObject obj in objects)
		{
			this.AddObject(obj);
		}
	}

	/// <summary>
	/// A property named by the descriptor replaces any existing one of that name, whose modifiers
	/// are dropped with it, and the new one goes to index 0. The descriptor itself is appended only
	/// at the end, so the final loop sees just the descriptors added earlier.
	/// </summary>
	public void AddDescriptor(SimulationObjectDescriptor descriptor)
	{
		if(descriptor == null) { return; }

		foreach(SimulationObjectPropertyDescriptor propertyDescriptor in descriptor.PropertyDescriptors)
		{
			SimulationObjectProperty property = null;
			for (int i = 0; i < Properties.Count; i++)
			{
				SimulationObjectProperty prop = Properties[i];
				if (prop.Name == propertyDescriptor.Name)
				{
					property = prop;
					break;
				}
			}

			if(property != null)
			{
				properties.Remove(property);
			}

			property = new SimulationObjectProperty(propertyDescriptor);
			properties.Insert(0, property);
		}

		Tags.AddTag(descriptor.Name);

		// we want our change to bubble-up on each parents
		foreach(SimulationObjectPropertyModifierDescriptor propertyModifierDescriptor in descriptor.PropertyModifierDescriptors)
		{
			// Each modifier descriptor starts its path walk at step 0 with this object as source.
			AddModifierDescriptorWithPath(0, propertyModifierDescriptor, this, descriptor);
		}

		// we want to add to our childs the modifier waiting for us to exist
		for (int i = 0; i < Objects.Count; i++)
		{
			SimulationObject obj = Objects[i];
			foreach (SimulationObjectPropertyModifierProvider provider in obj.AscendingPropertyModifierProviders)
			{
				// Pending providers from children resume here when Path.ContainsAt matches this
				// descriptor's name at their stored index, now that this object carries the tag.
				if (provider.Path.ContainsAt(descriptor.Name, provider.Index))
				{
					AddModifierDescriptorWithPath(provider.Index, provider.PropertyModifierDescriptor, provider.Source, provider.DescriptorSource);
				}
			}
		}

		// we want to add our the modifier that our parents registered for us
		if (this.Parent != null)
		{
			foreach (SimulationObjectPropertyModifierProvider provider in this.Parent.descendingPropertyModifierProviders)
			{
				if (provider.Path.ContainsAt(descriptor.Name, provider.Index))
				{
					AddModifierDescriptorWithPath(provider.Index, provider.PropertyModifierDescriptor, provider.Source, provider.DescriptorSource);
				}
			}
		}

		// have our previous simulationDescriptors an effect on this one
		foreach (SimulationObjectDescriptor simulationDescriptor in this.Descriptors)
		{
			foreach (SimulationObjectPropertyModifierDescriptor simulationModifierDescriptor in simulationDescriptor.PropertyModifierDescriptors)
			{
				// Modifiers of earlier descriptors whose path ends in this descriptor's name and
				// whose path CheckValidity accepts this object are attached directly, with this
				// object as source.
				if(simulationModifierDescriptor.Path.ContainsAt(descriptor.Name, (simulationModifierDescriptor.Path.Length - 1)) &&
					simulationModifierDescriptor.Path.CheckValidity(this) == true)
				{
					this.AddPropertyModifier(simulationModifierDescriptor, this, simulationDescriptor);
				}
			}
		}

		this.descriptors.Add(descriptor);
	}

	public void AddDescriptors(IEnumerable<SimulationObjectDescriptor> descriptors)
	{
		foreach (SimulationObjectDescriptor obj in descriptors)
		{
			this.AddDescriptor(obj);
		}
	}

	public bool DescriptorExists(Predicate<SimulationObjectDescriptor> predicat)
	{
		return this.descriptors.Exists(predicat);
	}

	/// <summary>
	/// Children are recomputed before this object. Each property is rebuilt in the shared context
	/// by running all its modifiers in list order, and properties are visited in list order, where
	/// MoveDependance keeps a property after every property it binds to.
	/// </summary>
	public void UpdateProperties()
	{
		int objectSize = this.objects.Count;
		for (int i = 0; i < objectSize; ++i)
		{
			this.objects[i].UpdateProperties();
		}

		int propertiesSize = this.properties.Count;
		for (int i = 0; i < propertiesSize; ++i)
		{
			SimulationObjectProperty property = this.properties[i];

			this.context.Reset(property);
			for (int j = 0; j < property.PropertyModifiers.Count; j++)
			{
				property.PropertyModifiers[j].Process(ref this.context);
			}

			property.Value = this.context.CurrentValue;
		}
	}

	/// <summary>
	/// Same as UpdateProperties except that properties flagged Permanent keep their current value,
	/// so a value set through SetPropertyValue survives here.
	/// </summary>
	public void RefreshProperties()
	{
		int objectSize = this.objects.Count;
		for (int i = 0; i < objectSize; ++i)
		{
			this.objects[i].RefreshProperties();
		}

		int propertiesSize = this.properties.Count;
		for (int i = 0; i < propertiesSize; ++i)
		{
			SimulationObjectProperty property = this.properties[i];

			if (property.HasAllFlags(SimulationObjectPropertyDescriptor.SimulationObjectPropertyBitField.Permanent) == false)
			{
				this.context.Reset(property);
				for (int j = 0; j < property.PropertyModifiers.Count; j++)
				{
					property.PropertyModifiers[j].Process(ref this.context);
				}

				property.Value = this.context.CurrentValue;
			}
		}
	}

	/// <summary>
	/// Refreshes only this object's non-Permanent properties; children are left as they are.
	/// </summary>
	public void RefreshLocalProperties()
	{
		int propertiesSize = this.properties.Count;
		for (int i = 0; i < propertiesSize; ++i)
		{
			SimulationObjectProperty property = this.properties[i];

			if (property.HasAllFlags(SimulationObjectPropertyDescriptor.SimulationObjectPropertyBitField.Permanent) == false)
			{
				this.context.Reset(property);
				for (int j = 0; j < property.PropertyModifiers.Count; j++)
				{
					property.PropertyModifiers[j].Process(ref this.context);
				}

				property.Value = this.context.CurrentValue;
			}
		}
	}

	/// <summary>
	/// Does nothing unless other is a direct child. Modifiers are withdrawn in both directions
	/// while the link still exists, so the removal walks can still reach this object's ancestors
	/// and the child's subtree.
	/// </summary>
	public void RemoveObject(SimulationObject other)
	{
		if (other == null) { return; }
		if (objects.Contains(other) == false) { return; }

		foreach (SimulationObjectPropertyModifierProvider provider in other.AscendingPropertyModifierProviders)
		{
			this.RemoveModifierDescriptorWithPath(provider.Index, provider.PropertyModifierDescriptor, provider.Source, provider.DescriptorSource);
		}

		foreach (SimulationObjectPropertyModifierProvider provider in this.DescendingPropertyModifierProviders)
		{
			other.RemoveModifierDescriptorWithPath(provider.Index, provider.PropertyModifierDescriptor, provider.Source, provider.DescriptorSource);
		}

		objects.Remove(other);
		other.Parent = null;

		foreach (SimulationObjectPropertyModifierProvider provider in new List<SimulationObjectPropertyModifierProvider>(other.AscendingPropertyModifierProviders))
		{
			// Providers at "..." steps are replayed on the detached child, its own root now, in
			// place of their registration there.
			if (provider.Path[provider.Index] == SimulationObjectPropertyPath.Root)
			{
				other.RemoveModifierDescriptorWithPath(provider.Index, provider.PropertyModifierDescriptor, provider.Source, provider.DescriptorSource);
				other.AddModifierDescriptorWithPath(provider.Index, provider.PropertyModifierDescriptor, provider.Source, provider.DescriptorSource);
			}
		}
	}

	/// <summary>
	/// Reverses AddDescriptor: its own modifiers are withdrawn first, then every property carrying
	/// one of its property names is removed, even if another descriptor also defined that name.
	/// </summary>
	public void RemoveDescriptor(SimulationObjectDescriptor descriptor)
	{
		if (descriptor == null) { return; }

		// we want to remove all property modifiers from this descriptor
		foreach(SimulationObjectPropertyModifierDescriptor propertyModifierDescriptor in descriptor.PropertyModifierDescriptors)
		{
			this.RemoveModifierDescriptorWithPath(0, propertyModifierDescriptor, this, descriptor);
		}

		foreach (SimulationObjectPropertyDescriptor propertyDescriptor in descriptor.PropertyDescriptors)
		{
			SimulationObjectProperty property = null;
			for (int i = 0; i < Properties.Count; i++)
			{
				SimulationObjectProperty prop = Properties[i];
				if (prop.Name == propertyDescriptor.Name)
				{
					property = prop;
					break;
				}
			}

			// if we have found this property in our list, remove it
			if (property != null)
			{
				this.properties.Remove(property);
			}
		}

		// we remvoe this simulation descriptor from our list
		this.descriptors.Remove(descriptor);
	
		// Providers whose step before their stored index matches this descriptor are withdrawn by
		// re-walking from that step in removal mode; for providers stored by a tag match in
		// BubbleDown that step is the tag itself. These loops run before the tag is removed, so
		// CompareTags still matches this object during the walk, and i-- assumes the walk deleted
		// the provider from this list.
		for (int i = 0; i < descendingPropertyModifierProviders.Count; i++)
		{
			if (descendingPropertyModifierProviders[i].Path.ContainsAt(descriptor.Name, descendingPropertyModifierProviders[i].Index - 1) == true)
			{
				SimulationObjectPropertyModifierProvider simulationModifierProvider =  descendingPropertyModifierProviders[i];
				RemoveModifierDescriptorWithPath(simulationModifierProvider.Index - 1, 
					simulationModifierProvider.PropertyModifierDescriptor, 
					simulationModifierProvider.Source, 
					simulationModifierProvider.DescriptorSource);
				i--;
			}
		}

		for (int i = 0; i < AscendingPropertyModifierProviders.Count; i++)
		{
			if (AscendingPropertyModifierProviders[i].Path.ContainsAt(descriptor.Name, AscendingPropertyModifierProviders[i].Index - 1) == true)
			{
				SimulationObjectPropertyModifierProvider simulationModifierProvider = AscendingPropertyModifierProviders[i];
				RemoveModifierDescriptorWithPath(simulationModifierProvider.Index - 1,
					simulationModifierProvider.PropertyModifierDescriptor,
					simulationModifierProvider.Source,
					simulationModifierProvider.DescriptorSource);
				i--;
			}
		}

		tags.RemoveTag(descriptor.Name);

		// Mirror of the last loop of AddDescriptor: modifiers whose path ends in this descriptor's
		// name are dropped directly from every property.
		foreach (SimulationObjectProperty property in this.Properties)
		{
			for (int i = 0; i < property.PropertyModifiers.Count; i++)
			{
				if (property.PropertyModifiers[i].PropertyModifierDescriptor.Path.ContainsAt(descriptor.Name, property.PropertyModifiers[i].PropertyModifierDescriptor.Path.Length - 1) == true)
				{
					property.PropertyModifiers.RemoveAt(i);
					i--;
				}
			}
		}

	}

	public void RemoveDescriptors(IEnumerable<SimulationObjectDescriptor> descriptors)
	{	
		foreach (SimulationObjectDescriptor obj in descriptors)
		{
			this.RemoveDescriptor(obj);
		}	
	}

	public SimulationObjectProperty GetProperty(StaticString name)
	{
		for (int i = 0; i < this.properties.Count; ++i)
		{
			if (this.properties[i].Name == name)
				return this.properties[i];
		}

		return null;
	}

	/// <summary>
	/// Returns the Value computed by the last update or refresh, or defaultValue when no property
	/// has the name.
	/// </summary>
	public float GetPropertyValue(StaticString name, float defaultValue = 0.0f)
	{
		for (int i = 0; i < this.properties.Count; ++i)
		{
			if (this.properties[i].Name == name)
				return this.properties[i].Value;
		}

		return defaultValue;
	}

	/// <summary>
	/// Recomputes the property with only its IsBase modifiers, reusing the shared context, and
	/// clamps to the property's range; with MinValue 0, MaxValue 100 and a computed 130, the result
	/// is 100. The property's Value is not changed.
	/// </summary>
	public float GetPropertyBaseValue(StaticString name, float defaultValue = 0.0f)
	{
		for (int i = 0; i < this.properties.Count; ++i)
		{
			if (this.properties[i].Name == name)
			{
				this.context.Reset(this.properties[i]);
				for (int j = 0; j < this.properties[i].PropertyModifiers.Count; j++)
				{
					if(this.properties[i].PropertyModifiers[j].HasFlag(SimulationObjectPropertyModifierDescriptor.SimulationObjectPropertyModifierDescriptorFlags.IsBase))
						this.properties[i].PropertyModifiers[j].Process(ref this.context);
				}
				return Mathf.Min(this.properties[i].MaxValue, Mathf.Max(this.properties[i].MinValue, this.context.CurrentValue));
			}
		}

		return defaultValue;
	}

	public SimulationObjectProperty[] GetOutputProperties()
	{
		List<SimulationObjectProperty> result = new List<SimulationObjectProperty>();

		for (int i = 0; i < this.Properties.Count; i++)
		{
			if (this.Properties[i].HasAllFlags(SimulationObjectPropertyDescriptor.SimulationObjectPropertyBitField.Output) == true)
			{
				result.Add(this.Properties[i]);
			}
		}
		

		return result.ToArray();
	}

	/// <summary>
	/// Changes only the first property with the name and does nothing if there is none; Value
	/// follows at the next update or refresh.
	/// </summary>
	public void SetPropertyBaseValue(string name, float baseValue)
	{
		for(int i = 0  ; i < this.properties.Count ; ++i)
		{
			if(this.properties[i].Name == name)
			{
				properties[i].BaseValue = baseValue;
				break;
			}
		}
	}

	/// <summary>
	/// Overwritten by the next UpdateProperties, and by RefreshProperties unless the property is
	/// Permanent.
	/// </summary>
	public void SetPropertyValue(string name, float value)
	{
		for (int i = 0; i < this.properties.Count; ++i)
		{
			if (this.properties[i].Name == name)
			{
				properties[i].Value = value;
				break;
			}
		}
	}

	public SimulationObjectDescriptor GetDescriptorFromType(StaticString type)
	{
		for (int i = 0; i < this.descriptors.Count; ++i)
		{
			if (this.descriptors[i].Type == type)
			{
				return this.descriptors[ i];
			}
		}

		return null;
	}

	/// <summary>
	/// Returns StaticString.Empty when no descriptor has the type.
	/// </summary>
	public StaticString GetDescriptorNameFromType(StaticString type)
	{
		for (int i = 0; i < this.descriptors.Count; ++i)
		{
			if (this.descriptors[i].Type == type)
			{
				return this.descriptors[i].Name;
			}
		}

		return StaticString.Empty;
	}

	public StaticString[] GetDescriptorNamesFromType(StaticString type)
	{
		List<StaticString> result = new List<StaticString>();

		for (int i = 0; i < this.descriptors.Count; ++i)
		{
			if (this.descriptors[i].Type == type)
			{
				result.Add(this.descriptors[i].Name);
			}
		}

		return result.ToArray();
	}

	/// <summary>
	/// Strips the type prefix from the first matching descriptor's name: type "Class" with name
	/// "ClassWarrior" gives "Warrior", a name without the prefix is returned whole, and no match
	/// gives an empty string.
	/// </summary>
	public string GetDescriptorShortNameFromType(StaticString type)
	{
		for (int i = 0; i < this.descriptors.Count; ++i)
		{
			if (this.descriptors[i].Type == type)
			{
				if(this.descriptors[i].Name.ToString().StartsWith(type))
				{
					return this.descriptors[i].Name.ToString().Substring(type.ToString().Length);
				}
				else
				{
					return this.descriptors[i].Name;
				}

			}
		}

		return string.Empty;
	}

	public string[] GetDescriptorShortNamesFromType(StaticString type)
	{
		List<string> result = new List<string>();

		for (int i = 0; i < this.descriptors.Count; ++i)
		{
			if (this.descriptors[i].Type == type)
			{
				string descriptorName = this.descriptors[i].Name;
				result.Add(descriptorName.StartsWith(type) ? descriptorName.Substring(type.ToString().Length) : descriptorName);
			}
		}

		return result.ToArray();
	}

	public void RemoveDescriptorByName(StaticString name)
	{
		 for (int i = 0; i < this.descriptors.Count; ++i)
		{
			 if(this.descriptors[i].Name == name)
			 {
				 this.RemoveDescriptor(this.descriptors[i]);
				return ;
			 }
		}
	}

	public void RemoveDescriptorsByName(StaticString name)
	{
		// RemoveDescriptor takes the entry out of descriptors, so i-- makes the element that moved
		// into slot i get checked.
		for (int i = 0; i < this.descriptors.Count; ++i)
		{
			if (this.descriptors[i].Name == name)
			{
				this.RemoveDescriptor(this.descriptors[i]);
				i--;
			}
		}
	}

	public void RemoveDescriptorsByType(StaticString type)
	{
		// Matches are collected first because RemoveDescriptor changes the list being scanned.
		List<SimulationObjectDescriptor> toRemove = new List<SimulationObjectDescriptor>();

		for (int i = 0; i < this.descriptors.Count; ++i)
		{
			if (this.descriptors[i].Type == type)
			{
				toRemove.Add(this.descriptors[i]);
			}
		}

		this.RemoveDescriptors(toRemove);
	}

	/// <summary>
	/// Rebuilds the object from the same descriptor instances, copies each property's BaseValue,
	/// and clones children recursively before attaching them with AddObject. Computed Values and
	/// modifiers placed from outside this subtree are not copied; values come from the next update.
	/// </summary>
	public SimulationObject Clone()
	{
		SimulationObject result = new SimulationObject(this.Name);

		for (int i = 0; i < this.descriptors.Count; ++i)
		{
			result.AddDescriptor(this.descriptors[i]);
		}

		for (int i = 0; i < this.properties.Count; ++i)
		{
			string propertyName = this.properties[i].Name;
			result.SetPropertyBaseValue(propertyName, this.properties[i].BaseValue);
		}
		
		for (int i = 0; i < this.objects.Count; ++i)
		{
			result.AddObject(this.objects[i].Clone());
		}

		return result;
	}

	private StaticString name;

	/// <summary>
	/// Ascending providers record path walks that stopped at or passed this object going up;
	/// descending ones record walks going down and are replayed on children added later. Each holds
	/// the step index to resume from.
	/// </summary>
	private List<SimulationObjectPropertyModifierProvider> ascendingPropertyModifierProviders = new List<SimulationObjectPropertyModifierProvider>();
	private List<SimulationObjectPropertyModifierProvider> descendingPropertyModifierProviders = new List<SimulationObjectPropertyModifierProvider>();

	private List<SimulationObject> objects = new List<SimulationObject>();

	/// <summary>
	/// Order matters: properties are computed in list order, and MoveDependance keeps a property
	/// after the properties it binds to.
	/// </summary>
	private List<SimulationObjectProperty> properties = new List<SimulationObjectProperty>();

	private List<SimulationObjectDescriptor> descriptors = new List<SimulationObjectDescriptor>();

	private Tags tags = new Tags();

	/// <summary>
	/// Both wrappers walk the modifier descriptor's own path from step index; a removal must pass
	/// the same source and descriptor as the addition, since providers and modifiers are matched by
	/// those.
	/// </summary>
	protected void RemoveModifierDescriptorWithPath(int index, SimulationObjectPropertyModifierDescriptor propertyModifierDescriptor, SimulationObject source, SimulationObjectDescriptor descriptorSource)
	{
		this.BubbleUp(propertyModifierDescriptor.Path, index, propertyModifierDescriptor, source, descriptorSource, true);
	}

	protected void AddModifierDescriptorWithPath(int index, SimulationObjectPropertyModifierDescriptor simulationModifierDescriptor, SimulationObject source, SimulationObjectDescriptor descriptorSource)
	{
		this.BubbleUp(simulationModifierDescriptor.Path, index, simulationModifierDescriptor, source, descriptorSource, false);
	}

	/// <summary>
	/// A comma-separated token needs every listed tag, so "A,B" matches only an object tagged both
	/// A and B; a token without a comma is a single Tags.Contains test.
	/// </summary>
	protected bool CompareTags(string token)
	{
		bool checkNextConditions = false;

		if (token.IndexOf(',') == -1)
		{
			return Tags.Contains(token);
		}
		else
		{
			var splitToken = token.SplitFast(',');
			foreach (string item in splitToken)
			{
				if (Tags.Contains(item) == true)
				{
					checkNextConditions = true;
				}
				else
				{
					return false;
				}
			}

			if (checkNextConditions == true)
			{
				return true;
			}
		}

		return false;
	}

	protected void BubbleUp(SimulationObjectPropertyPath path, 
		int index, SimulationObjectPropertyModifierDescriptor propertyModifierDescriptor, 
		SimulationObject source, SimulationObjectDescriptor descriptorSource, bool isRemoving)
	{
		if(path == null) { return ; }

		// Parent steps record an ascending provider and go up; ".." goes up until an ancestor has
		// the next tag; Root registers on every ancestor and then descends from the top.
		if (index < path.Length)
		{
			// A Parent step stores a provider resuming at the next step, so AddObject and
			// AddDescriptor can replay it, and continues on the parent; at the top of the tree the
			// walk stops there.
			if (path[index] == SimulationObjectPropertyPath.Parent)
			{
				AddOrRemoveProvider(index + 1, propertyModifierDescriptor, source, descriptorSource, isRemoving, AscendingPropertyModifierProviders);
				if (this.Parent != null)
				{
					this.Parent.BubbleUp(path, (index + 1), propertyModifierDescriptor, source, descriptorSource, isRemoving);
				}
			}
			else if (path[index] == SimulationObjectPropertyPath.ParentRecursive)
			{
				// Reads the step after ".."; a path ending in ".." throws.
				if (CompareTags(path[index + 1]) == true)
				{
					// The walk restarts in BubbleDown at the tag step, where CompareTags is
					// checked again on this object.
					BubbleDown(path, (index + 1), propertyModifierDescriptor, source, descriptorSource, isRemoving);
				}
				else
				{
					AddOrRemoveProvider(index, propertyModifierDescriptor, source, descriptorSource, isRemoving, AscendingPropertyModifierProviders);
					if (this.Parent != null)
					{
						this.Parent.BubbleUp(path, index, propertyModifierDescriptor, source, descriptorSource, isRemoving);
					}
				}
			}
			else if (path[index] == SimulationObjectPropertyPath.Root)
			{
				// Every object from here to the top records the provider at the Root step, and
				// only the topmost continues with the next step downward.
				SimulationObject parent = this;
				parent.AddOrRemoveProvider(index, propertyModifierDescriptor, source, descriptorSource, isRemoving, AscendingPropertyModifierProviders);
				while (parent.Parent != null)
				{
					
					parent = parent.Parent;
					parent.AddOrRemoveProvider(index, propertyModifierDescriptor, source, descriptorSource, isRemoving, parent.AscendingPropertyModifierProviders);
				}

				parent.BubbleDown(path, (index + 1), propertyModifierDescriptor, source, descriptorSource, isRemoving);
			}
			else
			{
				// Any other step, a tag or the empty step, is matched downward from this object.
				BubbleDown(path, index, propertyModifierDescriptor, source, descriptorSource, isRemoving);
			}
		}
	}

	/// <summary>
	/// Up-going steps are handed back to BubbleUp. A step that does not match this object's tags
	/// ends the walk on this branch and stores nothing.
	/// </summary>
	protected void BubbleDown(SimulationObjectPropertyPath path, 
		int index, SimulationObjectPropertyModifierDescriptor propertyModifierDescriptor, 
		SimulationObject source, SimulationObjectDescriptor descriptorSource, bool isRemoving)
	{
		if (index < path.Length)
		{
			if (path[index] == SimulationObjectPropertyPath.Parent || path[index] == SimulationObjectPropertyPath.ParentRecursive ||
				path[index] == SimulationObjectPropertyPath.Root)
			{
				BubbleUp(path, index, propertyModifierDescriptor, source, descriptorSource, isRemoving);
			}
			else if (path[index] == string.Empty)
			{
				// The empty step matches this object and every descendant: it stores a descending
				// provider at the same step, repeats the step on each child, then either applies
				// the modifier or moves to the next step here.
				this.AddOrRemoveProvider(index, propertyModifierDescriptor, source, descriptorSource, isRemoving, DescendingPropertyModifierProviders);
				for (int i = 0; i < this.objects.Count; ++i)
				{
					this.objects[i].BubbleDown(path, index, propertyModifierDescriptor, source, descriptorSource, isRemoving);
				}

				if (index == path.Length - 1)
				{
					if (isRemoving)
						this.RemovePropertyModifier(propertyModifierDescriptor, source);
					else
						this.AddPropertyModifier(propertyModifierDescriptor, source, descriptorSource);
				}
				else
				{
					this.BubbleDown(path, index + 1, propertyModifierDescriptor, source, descriptorSource, isRemoving);
				}
			}
			else if(CompareTags(path[index]))
			{
				// Example: path "City","Unit" from step 0 on an object tagged City stores a
				// descending provider at step 1, then each direct child tagged Unit, being at the
				// last step, gets the modifier on its target property.
				if (index == path.Length - 1)
				{
					if (isRemoving)
						this.RemovePropertyModifier(propertyModifierDescriptor, source);
					else
						this.AddPropertyModifier(propertyModifierDescriptor, source, descriptorSource);
				}
				else
				{
					// The provider stored at the next step lets children added later through
					// AddObject continue the path.
					this.AddOrRemoveProvider(index + 1, propertyModifierDescriptor, source, descriptorSource, isRemoving, DescendingPropertyModifierProviders);
					if (path[index + 1] == SimulationObjectPropertyPath.Parent || path[index + 1] == SimulationObjectPropertyPath.ParentRecursive ||
						path[index + 1] == SimulationObjectPropertyPath.Root)
					{
						this.BubbleUp(path, index + 1, propertyModifierDescriptor, source, descriptorSource, isRemoving);
					}
					else
					{
						for (int i = 0; i < this.objects.Count; ++i)
						{
							this.objects[i].BubbleDown(path, index + 1, propertyModifierDescriptor, source, descriptorSource, isRemoving);
						}
					}
				}
			}
		}
	}




	private void AddOrRemoveProvider(int index, SimulationObjectPropertyModifierDescriptor propertyModifierDescriptor, 
		SimulationObject source, SimulationObjectDescriptor descriptorSource, bool isRemoving, 
		List<SimulationObjectPropertyModifierProvider> propertyModifierProviders)
	{
		// Removal deletes only the first provider with the same source and modifier descriptor,
		// ignoring index; adding always appends, so each addition needs its own removal.
		if (isRemoving)
		{
			for (int i = 0; i < propertyModifierProviders.Count; ++i)
			{
				if (propertyModifierProviders[i].Source == source &&
					propertyModifierProviders[i].PropertyModifierDescriptor == propertyModifierDescriptor)
				{
					propertyModifierProviders.Remove(propertyModifierProviders[i]);
					break;
				}
			}
		}
		else
		{
			propertyModifierProviders.Add(new SimulationObjectPropertyModifierProvider(index, source, propertyModifierDescriptor, descriptorSource));
		}
	}

	private void AddPropertyModifier(SimulationObjectPropertyModifierDescriptor propertyModifierDescriptor, 
		SimulationObject source , SimulationObjectDescriptor descriptorSource)
	{
		// Nothing happens when this object has no property named by TargetProperty.
		SimulationObjectProperty property = this.GetProperty(propertyModifierDescriptor.TargetProperty);
		if (property != null)
		{
			this.AddPropertyModifier(property, propertyModifierDescriptor.CreatePropertyModifier(this, source, descriptorSource));
		}
	}

	private void AddPropertyModifier(SimulationObjectProperty property, SimulationObjectPropertyModifier propertyModifier)
	{
		// When the modifier binds other properties and its Source is this object or it does not
		// bind on its source, this property is added to each bound property's Bindings. A bound
		// property that already depends on this one, directly or through other bindings, would
		// form a cycle, so an error is written and the modifier is not inserted.
		if (propertyModifier.BindedProperties != null)
		{
			if (propertyModifier.Source == this || propertyModifier.BindOnSource == false)
			{
				List<SimulationObjectProperty> dependsOf = new List<SimulationObjectProperty>();
				FillBindingDependance(dependsOf, property);

				int index = 0;
				for (int i = 0; i < propertyModifier.BindedProperties.Count; ++i)
				{
					// Check if we bind to our dependants properties as it will lead to a cyclic reference
					if (dependsOf.Contains(propertyModifier.BindedProperties[i]) == true)
					{
						Console.Error.WriteLine("SimulationObject : Add the simulationModifierDescriptor with binding on simulationProperty " + property.Name + " lead to a cyclic reference");
						return;
					}

					propertyModifier.BindedProperties[i].Bindings.Add(property);
					int tempIndex = this.properties.IndexOf(propertyModifier.BindedProperties[i]);

					// index ends at the highest list position among the bound properties.
					if (index < tempIndex)
					{
						index = tempIndex;
					}
				}

				// The property moves just after the last property it binds to, keeping the order
				// used when properties are recomputed.
				int propertyIndex = this.properties.IndexOf(property);
				if (propertyIndex < index)
				{
					this.MoveDependance(index, property);
				}
			}
		}

		// List.BinarySearch keeps modifiers sorted by their own comparison: a miss gives the
		// complement of the insertion point, and an equal element makes the new one go in front of
		// it.
		int binarySearchResult = property.PropertyModifiers.BinarySearch(propertyModifier);
		if (binarySearchResult < 0)
		{
			property.PropertyModifiers.Insert(~binarySearchResult, propertyModifier);
		}
		else
		{
			property.PropertyModifiers.Insert(binarySearchResult, propertyModifier);
		}
	}

	private void MoveDependance(int index, SimulationObjectProperty property)
	{
		// Removing first shifts later items left, so inserting at the bound property's old index
		// lands just after it: [P, A, B] with P bound to B gives [A, B, P].
		this.properties.Remove(property);
		this.properties.Insert(index, property);

		for (int i = 0; i < property.Bindings.Count; ++i)
		{
			// Dependants standing before the moved property move along, each placed just after it.
			int propertyIndex = this.properties.IndexOf(property);
			if (this.properties.IndexOf(property.Bindings[i]) < propertyIndex)
			{
				this.MoveDependance(propertyIndex, property.Bindings[i]);
			}
		}
	}

	private void FillBindingDependance(List<SimulationObjectProperty> dependsOf, SimulationObjectProperty source)
	{
		// Depth-first collection of every property reachable through Bindings; already listed ones
		// are skipped, so cycles end.
		for (int i = 0; i < source.Bindings.Count; ++i)
		{
			if (dependsOf.Contains(source.Bindings[i])) { continue; }
			dependsOf.Add(source.Bindings[i]);
			FillBindingDependance(dependsOf, source.Bindings[i]);
		}
	}

	private void RemovePropertyModifier(SimulationObjectPropertyModifierDescriptor propertyModifierDescriptor, 
		SimulationObject source)
	{
		SimulationObjectProperty property = this.GetProperty(propertyModifierDescriptor.TargetProperty);
		if (property != null)
		{
			// Matches are gathered first since removal changes PropertyModifiers during the scan;
			// every modifier with this source and descriptor goes.
			List<SimulationObjectPropertyModifier> toRemove = new List<SimulationObjectPropertyModifier>();
			foreach (SimulationObjectPropertyModifier propertyModifier in property.PropertyModifiers)
			{
				if (propertyModifier.Source == source &&
					propertyModifier.PropertyModifierDescriptor == propertyModifierDescriptor)
				{
					toRemove.Add(propertyModifier);
				}
			}

			foreach (SimulationObjectPropertyModifier propertyModifier in toRemove)
			{
				this.RemovePropertyModifier(property, propertyModifier);
			}
		}
	}

	private void RemovePropertyModifier(SimulationObjectProperty property, 
		SimulationObjectPropertyModifier propertyModifier)
	{
		property.PropertyModifiers.Remove(propertyModifier);

		// Bindings are undone under the same condition under which AddPropertyModifier created
		// them.
		if (propertyModifier.BindedProperties != null)
		{
			if (propertyModifier.Source == this || propertyModifier.BindOnSource == false)
			{
				for (int i = 0; i < propertyModifier.BindedProperties.Count; ++i)
				{
					propertyModifier.BindedProperties[i].Bindings.Remove(property);
				}
			}
		}
	}
}
