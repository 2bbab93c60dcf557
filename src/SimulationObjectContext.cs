using System;

/// <summary>
/// Running accumulator for evaluating one property on one object. Modifiers read and write
/// CurrentValue and PercentBaseValue in turn.
/// </summary>
public class SimulationObjectContext
{
    #region construction
    /// <summary>
    /// Initializes a new instance of the <see cref="SimulationObjectContext"/> class.
    /// </summary>
    /// <param name="simulationObject">Simulation object.</param>
    public SimulationObjectContext(SimulationObject simulationObject)
    {
        SimulationObject = simulationObject;
    }
    #endregion

    #region properties
    /// <summary>
    /// Gets or sets the current value.
    /// </summary>
    /// <value>The current value.</value>
	public float CurrentValue { get; set; }

    /// <summary>
    /// Gets or sets the percent base value.
    /// </summary>
    /// <value>The percent base value.</value>
	public float PercentBaseValue { get; set; }

    /// <summary>
    /// Gets or sets the simulation object.
    /// </summary>
    /// <value>The simulation object.</value>
    public SimulationObject SimulationObject { get; set; }
    #endregion

    #region methods
    /// <summary>
	/// Reset the <see cref="SimulationObjectContext"/> value.
	/// </summary>
	/// <param name="property">Property.</param>
    public void Reset (SimulationObjectProperty property)
    {
        CurrentValue = 0.0f;
        if (property != null)
        {
			// Permanent properties start from their current Value, so results build up across
			// evaluations. All others restart from BaseValue each time.
			if(property.HasAllFlags(SimulationObjectPropertyDescriptor.SimulationObjectPropertyBitField.Permanent))
			{
				CurrentValue = property.Value;
			}
			else
			{
        			CurrentValue = property.BaseValue;
			}

            // For compound properties, the start value is replaced by an aggregate of the
            // same-named property on the child objects. The first child seeds the value, then
            // later children are combined by minimum, maximum or sum. For children with 2, 5 and
            // 3, that gives 2, 5 or 10. If no child has the property, the start value stays.
            if (property.HasAllFlags(SimulationObjectPropertyDescriptor.SimulationObjectPropertyBitField.Compound) && SimulationObject != null)
            {
                int count = SimulationObject.Objects.Count;
                bool first = true;
                for (int i = 0; i < count; ++i)
                {
                    SimulationObjectProperty currentProperty = SimulationObject.Objects[i].GetProperty(property.Name);
                    if (currentProperty != null)
                    {
                        if (first)
                        {
                            first = false;
                            CurrentValue = currentProperty.Value;

                        }
                        else if(property.HasAllFlags(SimulationObjectPropertyDescriptor.SimulationObjectPropertyBitField.CompoundMinimum))
                        {
                            CurrentValue = Math.Min(CurrentValue, currentProperty.Value);
                        }
                        else if (property.HasAllFlags(SimulationObjectPropertyDescriptor.SimulationObjectPropertyBitField.CompoundMaximum))
                        {
                            CurrentValue = Math.Max(CurrentValue, currentProperty.Value);
                        }
                        else
                        {
                            CurrentValue += currentProperty.Value;
                        }
                    }
                }
            }
        }

        // Percent modifiers scale from this value until an additive or multiplicative step moves
        // it.
        PercentBaseValue = CurrentValue;
    }
    #endregion

    #region fields
    #endregion
}
