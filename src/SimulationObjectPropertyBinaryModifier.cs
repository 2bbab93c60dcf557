/*
 * Computes a property modifier's value from two operands combined by one arithmetic operation,
 * both taken from a SimulationObjectPropertyBinaryModifierDescriptor. The constructor resolves
 * Left and Right once with Eval. GetValue then reads a number from each stored operand and applies
 * BinaryOperation on every call.
 */
using UnityEngine;

public class SimulationObjectPropertyBinaryModifier : SimulationObjectPropertyModifier {
    public SimulationObjectPropertyBinaryModifier(SimulationObject owner, SimulationObjectPropertyBinaryModifierDescriptor propertyModifierDescriptor, SimulationObject source, SimulationObjectDescriptor descriptorSource)
        : base(owner, propertyModifierDescriptor, source, descriptorSource) {

        // With a null descriptor, the operands and the operation are left at their defaults.
        if (propertyModifierDescriptor != null) {
            BinaryOperation = propertyModifierDescriptor.BinaryOperationType;
            Left = Eval(propertyModifierDescriptor.Left);
            Right = Eval(propertyModifierDescriptor.Right);
        }
    }

    public virtual SimulationObjectPropertyModifierDescriptor.OperationTypes BinaryOperation { get; private set; }

    public object Left { get; private set; }

    public object Right { get; private set; }

    /// <summary>
    /// Division by zero returns 0, and so does any operation not listed. Percent multiplies exactly
    /// like Multiplication, so left 200 with right 0.1 gives 20, while right 10 gives 2000.
    /// </summary>
    protected override float GetValue() {
        float left = GetValueFromObject(Left);
        float right = GetValueFromObject(Right);
        float result = 0;

        switch (BinaryOperation) {
            case SimulationObjectPropertyModifierDescriptor.OperationTypes.Addition:
                result = left + right;
                break;
            case SimulationObjectPropertyModifierDescriptor.OperationTypes.Soustraction:
                result = left - right;
                break;
            case SimulationObjectPropertyModifierDescriptor.OperationTypes.Multiplication:
                result = left * right;
                break;
            case SimulationObjectPropertyModifierDescriptor.OperationTypes.Division:
                if (right != 0) {
                    result = left / right;
                }
                break;
            case SimulationObjectPropertyModifierDescriptor.OperationTypes.Percent:
                result = left * right;
                break;
            default:
                break;
        }

        return result;
    }
}
