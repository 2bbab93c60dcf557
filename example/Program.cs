/*
 * Runs the library end to end on one data folder and prints each stage. Main returns 1 if either
 * data file is missing. Otherwise it loads and registers the descriptors and builds, refreshes and
 * prints an empire, fleet and ship tree. It then fills the Resources table with the assets the
 * ship's mapping loads, walks that mapping over the ship, writes the ship to XML, reads it into a
 * fresh ship and returns 0.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using UnityEngine;

/// <summary>
/// Uses the library as the game does: loads the descriptors, builds an empire, a fleet and a ship,
/// builds the ship's GameObject from its mapping, then saves the ship and loads it back.
/// Takes the data folder as its optional argument; by default the folder of this file.
/// </summary>
public static class Program
{
    public static int Main(string[] args)
    {
        // SourceFolder takes its path from [CallerFilePath], so without an argument the data is
        // looked for beside this source file, not in the working directory.
        string folder = args.Length > 0 ? args[0] : SourceFolder();
        string descriptorsPath = Path.Combine(folder, "Descriptors.xml");
        string mappingsPath = Path.Combine(folder, "Mappings.xml");
        foreach (string path in new[] { descriptorsPath, mappingsPath })
        {
            if (!File.Exists(path))
            {
                Console.Error.WriteLine("Missing data file: " + path);
                return 1;
            }
        }

        // The descriptors, registered as the game registers the datatables it has loaded.
        Datatable<SimulationObjectDescriptor> descriptors = new Datatable<SimulationObjectDescriptor>();
        descriptors.Deserialize(descriptorsPath);
        // Register puts the table first in _Datatables, so a later GetDatatable for this kind of
        // table finds it before any registered earlier.
        _Datatables.Register(descriptors);
        Console.WriteLine("Loaded " + descriptors.Count + " descriptors from " + descriptorsPath);

        SimulationObject empire = new SimulationObject("Empire", descriptors.GetValue("EmpireSolar"));
        SimulationObject fleet = new SimulationObject("Fleet", descriptors.GetValue("FleetScout"));
        SimulationObject ship = new SimulationObject("Frigate", descriptors.GetValue("ShipFrigate"));
        empire.AddObject(fleet);
        fleet.AddObject(ship);
        ship.SetPropertyBaseValue("Health", 35f);
        // Refreshed once at the root, after both AddObject calls and the Health base value, so
        // Print shows the values of the finished tree.
        empire.RefreshProperties();
        Print(empire, "  ");

        // Blank assets in the engine's Resources, then the ship's mapping walked.
        Material hull = new Material(new Shader("_MainTex")) { name = "Frigate-base_hull" };
        // Resources.Load answers only from this table, by exact path, and gives null otherwise;
        // Shaders/Ship declares _MainTex and _BumpMap, while the prefab's hull material declares
        // only _MainTex.
        Resources.Assets["Ships/Frigate"] = new GameObject("Frigate") { renderer = new Renderer { materials = new[] { hull } } };
        Resources.Assets["Ships/Placeholder"] = new GameObject("Placeholder");
        Resources.Assets["Shaders/Ship"] = new Shader("_MainTex", "_BumpMap");
        Resources.Assets["Textures/Ships/frigate_hull_DIFF"] = new Texture2D { name = "frigate_hull_DIFF" };
        Resources.Assets["Textures/Ships/frigate_hull_NORM"] = new Texture2D { name = "frigate_hull_NORM" };
        XmlMappingCollection mappings = new XmlMappingCollection();
        mappings.Deserialize(mappingsPath);
        SimulationObjectTraversal traversal = new SimulationObjectTraversal { SimulationObject = ship };
        // Walks the nodes of the first mapping resolved under Ship against the ship; the built
        // object is read from traversal.GameObject afterwards.
        traversal.Traverse(mappings.Resolve("Ship")[0].Nodes, null);
        GameObject built = traversal.GameObject;
        Material material = built.renderer.materials[0];
        Console.WriteLine("Built " + built.name + ": scale " + built.transform.localScale.x + ", parent " + (built.transform.parent == null ? "none" : built.transform.parent.gameObject.name) +
            ", textures " + material.GetTexture("_MainTex").name + " and " + material.GetTexture("_BumpMap").name);

        StringBuilder saved = new StringBuilder();
        // The writer is disposed before saved is printed, so its output is flushed into the
        // builder; with no declaration the string holds just the saved element.
        using (XmlWriter writer = XmlWriter.Create(saved, new XmlWriterSettings { OmitXmlDeclaration = true }))
        {
            new SimulationObjectWrapper { SimulationObject = ship }.WriteXml(writer);
        }

        Console.WriteLine("Saved " + saved);
        // A fresh ship of the same name and descriptor, so what differs from a new ship comes from
        // ReadXml.
        SimulationObjectWrapper loaded = new SimulationObjectWrapper { SimulationObject = new SimulationObject("Frigate", descriptors.GetValue("ShipFrigate")) };
        using (XmlReader reader = XmlReader.Create(new StringReader(saved.ToString())))
        {
            loaded.ReadXml(reader);
        }

        loaded.RefreshProperties();
        Console.Write("Loaded");
        Print(loaded.SimulationObject, " ");
        return 0;
    }

    private static void Print(SimulationObject simulationObject, string indent)
    {
        // One line per object with its properties as name and value, then each child depth first,
        // indented two more spaces per level.
        Console.WriteLine(indent + simulationObject.Name + ": " + string.Join(", ", simulationObject.Properties.Select(property => property.Name + " " + property.Value)));
        foreach (SimulationObject child in simulationObject.Objects)
        {
            Print(child, indent + "  ");
        }
    }

    private static string SourceFolder([CallerFilePath] string sourcePath = null)
    {
        return Path.GetDirectoryName(sourcePath);
    }
}
