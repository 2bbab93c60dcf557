/*
 * Checks the layer that turns a simulation object into game objects. Load deserializes
 * Mappings.xml into an XmlMappingCollection, and Resolve returns the node trees stored for a
 * category. A SimulationObjectTraversal then walks those nodes against a ship built from
 * descriptor ShipA, instantiating prefabs from Resources.Assets and applying transforms and
 * materials. PutAssets must run before Traverse in each traversal test: it clears the shared asset
 * table and refills the prefabs, shader and texture the nodes look up. The last two tests subclass
 * traversals to show that methods named OnEnter and OnLeave plus a node's Type receive nodes that
 * no add-in handles.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class MappingTests
{
    [Fact]
    public void MappingFileResolvesItsNodeTreesByCategory()
    {
        // Each call deserializes the file into a new collection, so no test sees another test's
        // resolved nodes.
        XmlMappingCollection mappings = Load();

        // Resolve returns an array of mappings for the category; an unknown category gives null,
        // not an empty array.
        XmlMapping[] ship = mappings.Resolve("Ship");

        Assert.Single(ship);
        Assert.IsType<XmlVariationNode>(ship[0].Nodes[0]);
        // Weights stays unparsed text here; the tests use comma, semicolon and bar separators, and
        // traversal parses them.
        Assert.Equal("0,1", ((XmlVariationNode)ship[0].Nodes[0]).Weights);
        XmlGameObjectNode hull = Assert.IsType<XmlGameObjectNode>(ship[0].Nodes[1]);
        Assert.Equal("Ships/Hull", hull.Prefab);
        Assert.Equal("$(Health) > 5", hull.Condition);
        Assert.Equal(2f, Assert.IsType<XmlGameObjectTransformNode>(hull.Nodes[0]).UniformScale);
        XmlGameObjectMaterialNode material = Assert.IsType<XmlGameObjectMaterialNode>(hull.Nodes[1]);
        Assert.Equal("Shaders/Hull", material.ShaderName);
        // The backslash path is kept as written, yet traversal is expected to find the texture
        // under the forward-slash key Textures/Ships/hull_a_DIFF.
        Assert.Equal(@"Textures\Ships", material.Path);
        Assert.IsType<XmlFallbackNode>(ship[0].Nodes[2]);
        // Fleet's first node has no dedicated node class here, only a Type; BannerTraversal's
        // method names match that Type.
        Assert.Equal("Banner", mappings.Resolve("Fleet")[0].Nodes[0].Type);
        Assert.Null(mappings.Resolve("Planet"));
    }

    [Fact]
    public void TraversalBuildsTheShipsGameObject()
    {
        Shader shader = PutAssets(true);

        // Weights 0,1 leave only index 1, letter B, with a chance, so the hull is expected to be
        // named HullB; ShipA's Health of 15 satisfies the hull's condition "$(Health) > 5".
        GameObject hull = Traverse(Load().Resolve("Ship")[0].Nodes);

        Assert.Equal("HullB", hull.name);
        // The hull is the root of what was built, so traversal must put the parent back to none
        // after leaving it.
        Assert.Null(hull.transform.parent);
        Assert.Equal(2f, hull.transform.localScale.x);
        Material material = hull.renderer.materials[0];
        Assert.Same(shader, material.shader);
        Assert.Same(Resources.Assets["Textures/Ships/hull_a_DIFF"], material.GetTexture("_MainTex"));
        Transform turret = hull.transform.GetChild(0);
        Assert.Equal("Turret", turret.gameObject.name);
        Assert.Equal("Barrel", turret.GetChild(0).gameObject.name);
        // A single child shows the fallback node built nothing, because the hull had already been
        // built.
        Assert.Equal(1, hull.transform.childCount);
    }

    [Fact]
    public void FallbackIsBuiltOnlyWhenNothingElseWas()
    {
        // Without the Ships/Hull prefab the hull node builds nothing, so the fallback becomes the
        // only object built.
        PutAssets(false);

        GameObject built = Traverse(Load().Resolve("Ship")[0].Nodes);

        Assert.Equal("Placeholder", built.name);
    }

    [Fact]
    public void EachNestedGameObjectPutsBackItsOwnParent()
    {
        PutAssets(true);
        XmlGameObjectNode inner = new XmlGameObjectNode { Name = "C", Prefab = "Ships/Part" };
        XmlGameObjectNode middle = new XmlGameObjectNode { Name = "B", Prefab = "Ships/Part", Nodes = new XmlNode[] { inner } };
        XmlGameObjectNode sibling = new XmlGameObjectNode { Name = "D", Prefab = "Ships/Part" };
        // Tree A{B{C}, D}: if B failed to restore its parent after C, D would land under B or C
        // and the counts below would fail.
        XmlGameObjectNode outer = new XmlGameObjectNode { Name = "A", Prefab = "Ships/Part", Nodes = new XmlNode[] { middle, sibling } };

        GameObject built = Traverse(new XmlNode[] { outer });

        Assert.Equal("A", built.name);
        Assert.Equal(2, built.transform.childCount);
        Assert.Equal("C", built.transform.GetChild(0).GetChild(0).gameObject.name);
        Assert.Equal("D", built.transform.GetChild(1).gameObject.name);
    }

    [Fact]
    public void VariationPicksByWeightAndNamesByLetters()
    {
        XmlVariationNode none = new XmlVariationNode { Weights = "0;0" };
        // The context has no simulation object; variation needs only the context's registered
        // sequences.
        InterpreterContext context = new InterpreterContext(null);
        SimulationObjectTraversal traversal = new SimulationObjectTraversal();
        // Only the third weight, 3, is above zero, so index 2, letter C, is picked.
        traversal.Traverse(new XmlNode[] { new XmlVariationNode { Weights = "0|0|3" } }, context);
        Assert.Equal("C", context.Evaluate("$(Variation)"));
        // All weights zero picks nothing, and $(Variation) is registered again as an empty string,
        // replacing the earlier C.
        traversal.Traverse(new XmlNode[] { none }, context);
        Assert.Equal(string.Empty, context.Evaluate("$(Variation)"));

        // Letters count like bijective base 26: 0 to 25 give A to Z; 26 starts the two-letter
        // names at AA; 27 = 1·26 + 1 gives AB; 52 = 2·26 + 0 gives BA.
        Assert.Equal("Z", VariationAddIn.ToVariation(25));
        Assert.Equal("AA", VariationAddIn.ToVariation(26));
        Assert.Equal("AB", VariationAddIn.ToVariation(27));
        Assert.Equal("AZ", VariationAddIn.ToVariation(51));
        Assert.Equal("BA", VariationAddIn.ToVariation(52));
    }

    [Fact]
    public void MaterialWithoutShaderSetsTexturesOnTheOriginalMaterialsWithFallbackNames()
    {
        PutAssets(true);
        Resources.Assets["Textures/Ships/hull_worn_a_DIFF"] = new Texture2D();
        Resources.Assets["Textures/Ships/hull_a_NORM"] = new Texture2D();
        // The expected keys differ only by Suffix: a suffixed diffuse texture exists and is used,
        // while the normal map has no suffixed form and falls back to the key without _worn.
        XmlGameObjectMaterialNode material = new XmlGameObjectMaterialNode { Name = "hull", Path = "Textures/Ships", Suffix = "_worn" };

        GameObject hull = Traverse(new XmlNode[] { new XmlGameObjectNode { Prefab = "Ships/Hull", Nodes = new XmlNode[] { material } } });

        Material result = hull.renderer.materials[0];
        // With no ShaderName the prefab's own material keeps its name; no new material was made.
        Assert.Equal("Hull-base_a (Instance)", result.name);
        Assert.Same(Resources.Assets["Textures/Ships/hull_worn_a_DIFF"], result.GetTexture("_MainTex"));
        Assert.Same(Resources.Assets["Textures/Ships/hull_a_NORM"], result.GetTexture("_BumpMap"));

        // Path and Name may be left out.
        material = new XmlGameObjectMaterialNode { Prefix = "Textures/Ships/hull" };
        hull = Traverse(new XmlNode[] { new XmlGameObjectNode { Prefab = "Ships/Hull", Nodes = new XmlNode[] { material } } });
        Assert.Same(Resources.Assets["Textures/Ships/hull_a_DIFF"], hull.renderer.materials[0].GetTexture("_MainTex"));
    }

    [Fact]
    public void NodeTypesWithoutAnAddInReachTheSubclassMethods()
    {
        // A null context is passed; the Banner node reaches OnEnterBanner and OnLeaveBanner, found
        // by name from its Type.
        BannerTraversal traversal = new BannerTraversal();

        traversal.Traverse(Load().Resolve("Fleet")[0].Nodes, null);

        Assert.Equal(new[] { "enter Flag", "leave Flag" }, traversal.Calls);
    }

    [Fact]
    public void ACallersOwnNodeTraversalWalksTheTreeWithOneReset()
    {
        // StepTraversal derives straight from XmlNodeTraversal and uses the single-node Traverse,
        // which takes no context.
        StepTraversal traversal = new StepTraversal();
        XmlNode inner = new XmlNode { Name = "inner", Type = "Step" };

        traversal.Traverse(new XmlNode { Name = "outer", Type = "Step", Nodes = new[] { inner } });

        // Enter comes before the children and leave after them; Reset runs only once before the
        // walk, since a reset between nodes would have cut the log short.
        Assert.Equal("+outer+inner-inner-outer", traversal.Log);
    }

    internal static XmlMappingCollection Load()
    {
        XmlMappingCollection mappings = new XmlMappingCollection();
        // PathOf resolves the name under the Data folder beside the test binaries.
        mappings.Deserialize(TestData.PathOf("Mappings.xml"));
        return mappings;
    }

    /// <summary>
    /// Traverses the nodes for a ship of descriptor ShipA (Health 15).
    /// </summary>
    internal static GameObject Traverse(XmlNode[] nodes)
    {
        // Property values exist only after RefreshProperties, which is why it runs before the
        // conditions read $(Health).
        SimulationObject ship = new SimulationObject("Ship", TestData.LoadDescriptors().GetValue("ShipA"));
        ship.RefreshProperties();
        SimulationObjectTraversal traversal = new SimulationObjectTraversal { SimulationObject = ship };
        traversal.Traverse(nodes, null);
        // GameObject is the root object the traversal built.
        return traversal.GameObject;
    }

    /// <summary>
    /// Puts blank assets into the stand-in's Resources: a hull prefab with one material, a part
    /// prefab, the hull shader and a diffuse texture. Returns the hull shader.
    /// </summary>
    internal static Shader PutAssets(bool withHullPrefab)
    {
        // Resources.Assets is one shared static table, so clearing it keeps each test from seeing
        // assets another test put there.
        Resources.Assets.Clear();
        Shader shader = new Shader("_MainTex");
        // The prefab material's shader exposes both _MainTex and _BumpMap, while the hull shader
        // exposes only _MainTex.
        Material material = new Material(new Shader("_MainTex", "_BumpMap")) { name = "Hull-base_a (Instance)" };
        if (withHullPrefab)
        {
            // The hull prefab is optional so the fallback test can make the hull node fail.
            Resources.Assets["Ships/Hull"] = new GameObject("Hull") { renderer = new Renderer { materials = new[] { material } } };
        }

        Resources.Assets["Ships/Part"] = new GameObject("Part");
        Resources.Assets["Shaders/Hull"] = shader;
        Resources.Assets["Textures/Ships/hull_a_DIFF"] = new Texture2D();
        return shader;
    }

    private class StepTraversal : XmlNodeTraversal
    {
        /// <summary>
        /// Enter and leave append to Log across the whole walk; Reset empties it.
        /// </summary>
        public string Log = string.Empty;

        public override void Reset()
        {
            Log = string.Empty;
        }

        public void OnEnterStep(XmlNode node)
        {
            Log += "+" + node.Name;
        }

        public void OnLeaveStep(XmlNode node)
        {
            Log += "-" + node.Name;
        }
    }

    private class BannerTraversal : SimulationObjectTraversal
    {
        public List<string> Calls = new List<string>();

        public void OnEnterBanner(XmlNode node)
        {
            Calls.Add("enter " + node.Name);
        }

        public void OnLeaveBanner(XmlNode node)
        {
            Calls.Add("leave " + node.Name);
        }
    }
}
