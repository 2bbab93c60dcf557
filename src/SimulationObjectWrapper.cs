/*
 * Wraps a SimulationObject, forwarding property reads and descriptor changes to it and raising
 * events after changes; it also saves and loads the object through IXmlSerializable. WriteXml
 * stores the base values of flagged properties and the names of serializable descriptors. ReadXml
 * looks those descriptors up in a datatable, swaps them in, and only then sets the saved base
 * values. CanNotifyChange gates the PropertyChanged and DescriptorCollectionChanged events, but
 * not PropertiesRefreshed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using UnityEngine;

public class SimulationObjectWrapper : IXmlSerializable {
    public delegate void SimulationObjectPropertyChangedEventHandler(object sender, SimulationObjectPropertyChangedEventArgs e);

    /// <summary>
    /// In this class, PropertyChanged is raised only from SetPropertyBaseValue.
    /// </summary>
    public event SimulationObjectPropertyChangedEventHandler PropertyChanged;

    public delegate void PropertiesRefreshedEventHandler(object sender);
    
    public event PropertiesRefreshedEventHandler PropertiesRefreshed;

    public event CollectionChangeEventHandler DescriptorCollectionChanged;

    public SimulationObject SimulationObject { get; set; }
    
    public bool CanNotifyChange { get; set; }

    public SimulationObjectWrapper() : base() {
        CanNotifyChange = true; 
    }

    /// <summary>
    /// The event is raised after the object holds the descriptor, so handlers see the new
    /// collection.
    /// </summary>
    public void AddDescriptor(SimulationObjectDescriptor descriptor) {
        Diagnostics.Assert(null != SimulationObject, "[SimulationObjectWrapper] AddDescriptor: cannot add a descriptor when the simulation object is null.");

        SimulationObject.AddDescriptor(descriptor);

        OnDescriptorCollectionChanged(descriptor, CollectionChangeAction.Add);
    }

    /// <summary>
    /// The overloads without a default pass 0.0f as the fallback to
    /// SimulationObject.GetPropertyValue.
    /// </summary>
    public virtual float GetPropertyValue(StaticString propertyName) {
        Diagnostics.Assert(null != SimulationObject, "[SimulationObjectWrapper] GetPropertyValue: cannot get the property value for a simulation object that is null.");
        Diagnostics.Assert(!string.IsNullOrEmpty(propertyName), "[SimulationObjectWrapper] GetPropertyValue: cannot get the property value when the property name is not set.");
        
        return SimulationObject.GetPropertyValue(propertyName, 0.0f);
    }

    public virtual float GetPropertyValue(StaticString propertyName, float defaultValue) {
        Diagnostics.Assert(null != SimulationObject, "[SimulationObjectWrapper] GetPropertyValue: cannot get the property value for a simulation object that is null.");
        Diagnostics.Assert(!string.IsNullOrEmpty(propertyName), "[SimulationObjectWrapper] GetPropertyValue: cannot get the property value when the property name is not set.");
        
        return SimulationObject.GetPropertyValue(propertyName, defaultValue);
    }

    public virtual float GetPropertyValue(string propertyName) {
        Diagnostics.Assert(null != SimulationObject, "[SimulationObjectWrapper] GetPropertyValue: cannot get the property value for a simulation object that is null.");
        Diagnostics.Assert(!string.IsNullOrEmpty(propertyName), "[SimulationObjectWrapper] GetPropertyValue: cannot get the property value when the property name is not set.");

        return SimulationObject.GetPropertyValue(propertyName, 0.0f);
    }

    /// <summary>
    /// Returning null is what IXmlSerializable expects from GetSchema.
    /// </summary>
    public virtual XmlSchema GetSchema() {
        return null;
    }

    /// <summary>
    /// Expects the reader on the Simulation element, and reads its Name attribute only to create a
    /// SimulationObject when none is set. An empty element reads nothing and leaves
    /// SimulationObject as it was. The final Skip consumes either the empty element or the
    /// Simulation end tag.
    /// </summary>
    public virtual void ReadXml(XmlReader reader) {
        reader.MoveToContent();

        if (!reader.IsEmptyElement) {
            string id = reader.GetAttribute("Name");

            if (SimulationObject == null) {
                SimulationObject = new SimulationObject(id);
            }

            // ReadStartElement throws XmlException if the current element is not named Simulation.
            reader.ReadStartElement("Simulation");
            reader.MoveToContent();

            // Saved values are set once every block is read, so the descriptors, written after the
            // properties, have made those properties by then.
            Dictionary<string, float> values = new Dictionary<string, float>();

            while (reader.NodeType == XmlNodeType.Element) {
                switch (reader.Name) {
                    case "Properties":
                        if (!reader.IsEmptyElement) {
                            reader.ReadStartElement("Properties");
                            reader.MoveToContent();

                            while (reader.NodeType == XmlNodeType.Element) {
                                if (reader.Name == "Property") {
                                    string propertyName = reader.GetAttribute("Name");

                                    reader.ReadStartElement("Property");

                                    // This parses with the invariant culture, as ToString does in
                                    // WriteXml, so a save loads under any culture.
                                    double value = Convert.ToDouble(reader.ReadString(), CultureInfo.InvariantCulture);

                                    values[propertyName] = (float)value;
                                }

                                // Skip moves past the Property end tag, or past a whole element
                                // with any other name.
                                reader.Skip();
                                reader.MoveToContent();
                            }
                        }
                        // Consumes the Properties end tag, or the whole element when it is empty.
                        reader.Skip();
                        break;
                    case "Descriptors":
                        if (!reader.IsEmptyElement) {
                            reader.ReadStartElement("Descriptors");
                            reader.MoveToContent();

                            IDatatable<SimulationObjectDescriptor> descriptors = _Datatables.GetDatatable<IDatatable<SimulationObjectDescriptor>>();

                            Diagnostics.Assert(null != descriptors);

                            while (reader.NodeType == XmlNodeType.Element) {
                                if (reader.Name == "Descriptor") {
                                    string descriptorName = reader.GetAttribute("Name");
                                    SimulationObjectDescriptor descriptor;

                                    // A saved name not found in the datatable is dropped.
                                    // SwapDescriptor runs quietly, so no
                                    // DescriptorCollectionChanged is raised while loading, and a
                                    // later saved descriptor of the same type replaces an earlier
                                    // one.
                                    if (descriptors.TryGetValue(descriptorName, out descriptor)) {
                                        SwapDescriptor(descriptor, true);
                                    }
                                }

                                reader.Skip();
                                reader.MoveToContent();
                            }

                            reader.ReadEndElement();
                        } else {
                            reader.Skip();
                        }
                        break;
                    default:
                        // Any element other than Properties or Descriptors is skipped whole, so
                        // extra blocks do not stop loading.
                        reader.Skip();
                        break;
                }

                reader.MoveToContent();
            }

            // Only properties that exist on the object are set; unknown names are dropped without
            // notice.
            foreach (KeyValuePair<string, float> value in values) {
                // Each set raises PropertyChanged when CanNotifyChange allows it. ReadXml does not
                // call RefreshProperties; only base values are set.
                SetPropertyBaseValue(value.Key, value.Value);
            }
        }

        reader.Skip();
    }

    /// <summary>
    /// silent skips only the PropertiesRefreshed event; the refresh itself always runs.
    /// </summary>
    public void RefreshProperties(bool silent = false) {
        Diagnostics.Assert(null != SimulationObject, "[SimulationObjectWrapper] RefreshProperties: cannot refresh the properties of a simulation object that is null.");

        SimulationObject.RefreshProperties();

        if (!silent) {
            OnPropertiesRefreshed();
        }
    }

    public void RefreshLocalProperties(bool silent = false) {
        Diagnostics.Assert(null != SimulationObject, "[SimulationObjectWrapper] RefreshLocalProperties: cannot refresh the properties of a simulation object that is null.");

        SimulationObject.RefreshLocalProperties();

        if (!silent) {
            OnPropertiesRefreshed();
        }
    }

    /// <summary>
    /// Raises Remove with the descriptor after removal, subject to CanNotifyChange.
    /// </summary>
    public void RemoveDescriptor(SimulationObjectDescriptor descriptor) {
        Diagnostics.Assert(null != SimulationObject, "[SimulationObjectWrapper] RemoveDescriptor: cannot remove a descriptor from a simulation object that is null.");

        SimulationObject.RemoveDescriptor(descriptor);

        OnDescriptorCollectionChanged(descriptor, CollectionChangeAction.Remove);
    }

    /// <summary>
    /// DescriptorCollectionChanged handlers must accept a null Element, which this method passes.
    /// </summary>
    public void RemoveDescriptorsByName(StaticString descriptorName) {
        SimulationObject.RemoveDescriptorsByName(descriptorName);

        // Collection may have completely changed
        OnDescriptorCollectionChanged(null, CollectionChangeAction.Remove);
    }

    /// <summary>
    /// A name the object has no property for sets nothing and raises no event.
    /// </summary>
    public virtual void SetPropertyBaseValue(string propertyName, float value) {
        Diagnostics.Assert(null != SimulationObject, "[SimulationObjectWrapper] SetPropertyBaseValue: cannot set a base property when the simulation object is null.");
        Diagnostics.Assert(!string.IsNullOrEmpty(propertyName), "[SimulationObjectWrapper] SetPropertyBaseValue: cannot set a base property when the property name is not set.");

        SimulationObjectProperty property = SimulationObject.GetProperty(propertyName);
    
        if (property != null) {
            property.BaseValue = value;

            OnPropertyChanged(property); 
        }
    }

    /// <summary>
    /// Keeps one descriptor per Type. If the type's current descriptor has the same name, nothing
    /// happens; otherwise any descriptors of that type are removed and the new one is added. For
    /// example, with A of type T present, swapping in B removes A and adds B, then raises Refresh
    /// unless quiet is set.
    /// </summary>
    public void SwapDescriptor(SimulationObjectDescriptor descriptor, bool quiet = false) {
        if (descriptor == null) {
            return;
        }

        if (SimulationObject == null) {
            Diagnostics.LogError("[SimulationObjectWrapper] SwapDescriptor: cannot swap property descriptors on a simulation object that is null.");
            return;
        }

        StaticString descriptorName = SimulationObject.GetDescriptorNameFromType(descriptor.Type);
        
        if (descriptor.Name == descriptorName) {
            return;
        }

        if (descriptorName != StaticString.Empty) {
           SimulationObject.RemoveDescriptorsByType(descriptor.Type);
        }

        SimulationObject.AddDescriptor(descriptor);

        if (!quiet) {
            OnDescriptorCollectionChanged(descriptor, CollectionChangeAction.Refresh);        
        }
    }

    /// <summary>
    /// Wraps WriteXml in an element named elementName, or SimulationObjectWrapper when that is null
    /// or empty.
    /// </summary>
    public virtual void WriteOuterXml(XmlWriter writer, string elementName = null) {
        Diagnostics.Assert(null != writer);

        writer.WriteStartElement(!String.IsNullOrEmpty(elementName) ? elementName : "SimulationObjectWrapper");
        // GetType is not virtual and returns the runtime type even through base, so a subclass
        // writes its own class name.
        writer.WriteAttributeString("Class", base.GetType().ToString());
        WriteXml(writer);
        writer.WriteEndElement();
    }

    public virtual void WriteXml(XmlWriter writer) {
        Diagnostics.Assert(null != writer);
        Diagnostics.Assert(null != SimulationObject);

        writer.WriteStartElement("Simulation");

        if (!String.IsNullOrEmpty(SimulationObject.Name)) {
            writer.WriteAttributeString("Name", SimulationObject.Name);
        }

        writer.WriteStartElement("Properties");

        for (int i = 0; i < SimulationObject.Properties.Count; i++) {
            SimulationObjectProperty simulationProperty = SimulationObject.Properties[i];

            // The mask holds both flags, so a property with either one is written. Only its
            // BaseValue is saved, not a computed value.
            if (simulationProperty.HasAnyFlag(SimulationObjectPropertyDescriptor.SimulationObjectPropertyBitField.Modified | SimulationObjectPropertyDescriptor.SimulationObjectPropertyBitField.Serializable))
            {
                writer.WriteStartElement("Property");

                writer.WriteAttributeString("Name", simulationProperty.Name);
                // Saved in the invariant culture's number format; see ReadXml.
                writer.WriteString(simulationProperty.BaseValue.ToString(CultureInfo.InvariantCulture));

                writer.WriteEndElement();
            }
        }

        writer.WriteEndElement();
        writer.WriteStartElement("Descriptors");

        for (int i = 0; i < SimulationObject.Descriptors.Count; i++) {
            SimulationObjectDescriptor descriptor = SimulationObject.Descriptors[i];

            // Only the name is written, so loading needs a descriptor of that name in the
            // datatable.
            if (descriptor.Serializable) {
                writer.WriteStartElement("Descriptor");

                writer.WriteAttributeString("Name", descriptor.Name);

                writer.WriteEndElement();
            }
        }

        writer.WriteEndElement();
        writer.WriteEndElement();
    }

    protected virtual void OnDescriptorCollectionChanged(SimulationObjectDescriptor descriptor, CollectionChangeAction action) {
        if (CanNotifyChange && DescriptorCollectionChanged != null) {
            DescriptorCollectionChanged(this, new CollectionChangeEventArgs(action, descriptor));
        }
    }

    protected virtual void OnPropertyChanged(SimulationObjectProperty property) {
        if (CanNotifyChange && PropertyChanged != null) {
            PropertyChanged(this, new SimulationObjectPropertyChangedEventArgs(property));
        }
    }

    protected virtual void OnPropertiesRefreshed() {
        if (PropertiesRefreshed != null) {
            PropertiesRefreshed(this);
        }
    }
}

/// <summary>
/// Carries the property whose base value SetPropertyBaseValue changed.
/// </summary>
public class SimulationObjectPropertyChangedEventArgs {
    public SimulationObjectPropertyChangedEventArgs(SimulationObjectProperty property) {
        Property = property;
    }

    public SimulationObjectProperty Property { get; private set; }
}
