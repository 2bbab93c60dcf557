using System.Collections.Generic;
using System;
using System.Globalization;

/// <summary>
/// Simulation object property modifier.
/// </summary>
[Serializable]
public class SimulationObjectPropertyModifier
	: IComparable<SimulationObjectPropertyModifier>
{
	#region construction
	/// <summary>
	/// Initializes a new instance of the <see cref="SimulationObjectPropertyModifier"/> class.
	/// </summary>
	/// <param name="owner">Owner.</param>
	/// <param name="propertyModifierDescriptor">Property modifier descriptor.</param>
	/// <param name="source">Source.</param>
	/// <param name="descriptorSource">Descriptor source.</param>
	public SimulationObjectPropertyModifier(SimulationObject owner, SimulationObjectPropertyModifierDescriptor propertyModifierDescriptor, SimulationObject source, SimulationObjectDescriptor descriptorSource)
	{
        // BindedProperties must exist before Eval runs, because Eval appends to it.
        BindedProperties = new List<SimulationObjectProperty>();
		PropertyModifierDescriptor = propertyModifierDescriptor;
		Source = source;
		DescriptorSource = descriptorSource;

		Flags = 0;
		Priority = 0.0f;
		Owner = owner;
		TooltipVisibility = true;
		// BindOnSource must be set before Eval, because it decides which object a "$(...)" binding
		// is looked up on.
		if (propertyModifierDescriptor != null)
		{
			OperationType = propertyModifierDescriptor.OperationType;
			Flags = propertyModifierDescriptor.Flags;
			Priority = propertyModifierDescriptor.Priority;
			BindOnSource = propertyModifierDescriptor.BindOnSource;
			TooltipVisibility = propertyModifierDescriptor.TooltipVisibility;
			// The value is resolved once, at construction. A bound property is kept as a
			// reference, so its later changes are still read by GetValue.
			Value = Eval(propertyModifierDescriptor.Value);
		}
	}
	#endregion

	#region properties
	public SimulationObjectPropertyModifierDescriptor PropertyModifierDescriptor { get; private set; }
    public List<SimulationObjectProperty> BindedProperties { get; private set; }
    public bool TooltipVisibility { get; private set; }
    public bool BindOnSource { get; set; }
    /// <summary>
    /// Gets the source.
    /// </summary>
    /// <value>The source.</value>
    public SimulationObject Source { get; private set; }
    /// <summary>
    /// Gets or sets the owner.
    /// </summary>
    /// <value>The owner.</value>
    public SimulationObject Owner { get; set; }
    /// <summary>
    /// Gets the descriptor source.
    /// </summary>
    /// <value>The descriptor source.</value>
    public SimulationObjectDescriptor DescriptorSource { get; private set; }
    /// <summary>
    /// Gets or sets the last value.
    /// </summary>
    /// <value>The last value.</value>
    public float LastComputedValue { get; set; }
    /// <summary>
    /// Gets the intermediate result.
    /// </summary>
    /// <value>The intermediate result.</value>
    public float IntermediateResult { get; private set; }
    /// <summary>
    /// Gets or sets the priority.
    /// </summary>
    /// <value>The priority.</value>
    public float Priority { get; set; }

	/// <summary>
	/// Gets the flags.
	/// </summary>
	/// <value>The flags.</value>
	protected uint Flags { get; private set; }

	/// <summary>
	/// Gets the value.
	/// </summary>
	/// <value>The value.</value>
	protected object Value { get; private set; }

	/// <summary>
	/// Gets the type of the operation.
	/// </summary>
	/// <value>The type of the operation.</value>
	protected SimulationObjectPropertyModifierDescriptor.OperationTypes OperationType { get; private set; }
	#endregion

	#region methods
	/// <summary>
	/// Compares the current instance with another objuect of the same type and returns an integer that indicates
	/// whether the current instance precedes, follows, or occurs in the same position in the sort order
	/// as the other object.
	/// </summary>
	/// <returns>A value that indicates the relative order of the objects being compared. The return value has these meanings:
	/// 
	/// Less than zero: This instance precedes <param name="other">other</param> in the sort order
	/// Zero: This instance occurs in the same position in the sort order as <param name="other">other</param>
	/// Greater than zero: This instance follows <param name="other">other</param> in the sort order 
	/// </returns>
	/// <param name="other">Other.</param>
	public int CompareTo(SimulationObjectPropertyModifier other)
	{
		if (other == null)
		{
			return (1);
		}
		
		// Sorted by Priority first, then by OperationType order. A null sorts before any modifier.
		int ret = Priority.CompareTo(other.Priority);
		if (ret == 0)
		{
			ret = OperationType.CompareTo(other.OperationType);
		}
		
		return (ret);
	}

	/// <summary>
	/// Determines whether this instance has the specified flag.
	/// </summary>
	/// <returns><c>true</c> if this instance has flag the specified flag; otherwise, <c>false</c>.</returns>
	/// <param name="flag">Flag.</param>
	public bool HasFlag(SimulationObjectPropertyModifierDescriptor.SimulationObjectPropertyModifierDescriptorFlags flag)
	{
		return ((Flags & ((uint) flag)) == (uint)flag);
	}

	/// <summary>
	/// Process the specified context.
	/// </summary>
	/// <param name="context">Context.</param>
	public virtual void Process(ref SimulationObjectContext context)
	{
		if (context == null)
		{
			return;
		}
		
		float currentResult = 0.0f;
		float value = GetValue();
        LastComputedValue = value;
        // If the value so far is negative, a ValueMustBePositive modifier does nothing and records
        // a zero contribution.
        if (PropertyModifierDescriptor.ValueMustBePositive &&
            context.CurrentValue < 0.0f)
        {
            IntermediateResult = 0.0f;
            return;
        }

        switch (OperationType)
        {
            case SimulationObjectPropertyModifierDescriptor.OperationTypes.Addition:
                {
                    currentResult = context.CurrentValue + value;
                    // Additive steps reset PercentBaseValue, so later percents scale the new
                    // total.
                    context.PercentBaseValue = currentResult;
                    context.CurrentValue = currentResult;
                    IntermediateResult = value;
                    break;
                }
            case SimulationObjectPropertyModifierDescriptor.OperationTypes.Soustraction:
                {
                    currentResult = context.CurrentValue - value;
                    context.PercentBaseValue = currentResult;
                    context.CurrentValue = currentResult;
                    IntermediateResult = value;
                    break;
                }
            case SimulationObjectPropertyModifierDescriptor.OperationTypes.Multiplication:
                {
                    currentResult = context.CurrentValue * value;
                    // IntermediateResult is the change this step caused. For example, 10
                    // multiplied by 1.5 records 5.
                    IntermediateResult = currentResult - context.CurrentValue;
                    context.PercentBaseValue = currentResult;
                    context.CurrentValue = currentResult;
                    break;
                }
            case SimulationObjectPropertyModifierDescriptor.OperationTypes.Division:
                {
                    // A zero divisor leaves the context unchanged, and IntermediateResult keeps
                    // whatever it held before.
                    if (value != 0)
                    {
                        currentResult = context.CurrentValue / value;
                        IntermediateResult = currentResult - context.CurrentValue;
                        context.PercentBaseValue = currentResult;
                        context.CurrentValue = currentResult;
                    }
                    break;
                }
            case SimulationObjectPropertyModifierDescriptor.OperationTypes.Percent:
                {
                    // Percent adds a fraction of the base without moving the base. With base 100,
                    // two 0.1 percents give 120, not 121.
                    currentResult = context.PercentBaseValue * value;
                    context.CurrentValue += currentResult;
                    IntermediateResult = currentResult;
                    break;
                }
        }
    }

    /// <summary>
    /// Eval the specified binding.
    /// </summary>
    /// <param name="binding">Binding.</param>
    protected virtual object Eval(string binding)
    {
        if (!string.IsNullOrEmpty(binding))
        {

            binding = binding.Trim();
            if (binding.StartsWith("$"))
            {
                // The search for ")" starts at index 2, after the "$(" prefix. If there is no ")",
                // the last character is dropped instead.
                int rightRound = binding.IndexOf(")", 2);
                if (rightRound == -1)
                {
                    rightRound = binding.Length - 1;
                }

                // Keeps only the name inside the brackets, so "$(Attack)" becomes "Attack".
                binding = binding.Substring(2, rightRound - 2);

                SimulationObject propertySource = Source;
                if (!BindOnSource)
                {
                    propertySource = Owner;
                }

                // The first property whose name matches wins and is recorded as bound. With no
                // match, the name falls through to the number parse below.
                foreach (SimulationObjectProperty p in propertySource.Properties)
                {
                    if (p.Name == binding)
                    {
                                    BindedProperties.Add(p);
                        return p;
                    }
                }
            }

            float n = 0.0f;
            if (float.TryParse(binding, NumberStyles.Float, CultureInfo.InvariantCulture, out n))
            {
                return n;
            }
        }

        // Non-numeric text that matches no property is returned as a string, which
        // GetValueFromObject treats as 0.
        return binding;
    }

    /// <summary>
    /// Computes the SimulationObjectPropertyModifier value.
    /// </summary>
    /// <returns>The value.</returns>
    protected virtual float GetValue()
    {
        return GetValueFromObject(Value);
    }

    /// <summary>
    /// Gets the value from <see cref="SimulationObjectPropertyModifierDescriptor"/> provided object based on its types.
    /// </summary>
    /// <returns>The value from object.</returns>
    /// <param name="value">Value.</param>
    protected virtual float GetValueFromObject(object value)
    {
        // Only a bound property or a parsed float gives a value. Anything else evaluates to 0.
        if (value is SimulationObjectProperty)
        {
            return (value as SimulationObjectProperty).Value;
        }
        else if (value is float)
        {
            return (float)value;
        }

        return 0.0f;
    }
	#endregion	
}
