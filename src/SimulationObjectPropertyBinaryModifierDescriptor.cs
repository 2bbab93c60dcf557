/*
 * Describes a modifier whose value is Left combined with Right by BinaryOperationType, all read
 * from XML attributes. CreatePropertyModifier turns the description into a
 * SimulationObjectPropertyBinaryModifier for an owner.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

public class SimulationObjectPropertyBinaryModifierDescriptor : SimulationObjectPropertyModifierDescriptor {
    public SimulationObjectPropertyBinaryModifierDescriptor()
        : base() {
        OperationType = OperationTypes.Addition;
        BinaryOperationType = OperationTypes.Addition;
        Flags = 0;
        IsBase = false;
        ValueMustBePositive = false;
    }

    /// <summary>
    /// Two operations are set here. binaryOperationType combines Left and Right in the modifier's
    /// GetValue, while operationType fills the inherited OperationType.
    /// </summary>
    public SimulationObjectPropertyBinaryModifierDescriptor(StaticString path, StaticString targetProperty, string left, string right, OperationTypes binaryOperationType, OperationTypes operationType) {
        SerializablePath = path;
        TargetProperty = targetProperty;
        Left = left;
        Right = right;
        OperationType = operationType;
        BinaryOperationType = binaryOperationType;
        Flags = 0;
        IsBase = false;
        ValueMustBePositive = false;
    }

    /// <summary>
    /// Marked XmlIgnore, so the single Value attribute is neither read nor written for this type;
    /// the operands come from the Left and Right attributes instead.
    /// </summary>
    [XmlIgnore]
    public override string Value {
        get { return base.Value; }
        set { base.Value = value; }
    }

    [XmlAttribute]
    public virtual string Left { get; set; }

    [XmlAttribute]
    public virtual string Right { get; set; }

    [XmlAttribute]
    public virtual OperationTypes BinaryOperationType { get; set; }

    public override SimulationObjectPropertyModifier CreatePropertyModifier(SimulationObject owner, SimulationObject source, SimulationObjectDescriptor descriptorSource) {
        return new SimulationObjectPropertyBinaryModifier(owner, this, source, descriptorSource);
    }
}
