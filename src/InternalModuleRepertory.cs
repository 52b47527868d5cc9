/*
 * Finds every concrete IModule type in the loaded assemblies, groups the types by scene id, and
 * orders a given set of them by their declared dependencies. The constructor scans once. Untagged
 * types go to scene 0, and PostProcess then copies the scene -1 set into every other scene.
 * GetModuleTypes reads those sets, falling back to the -1 set and then to an empty array.
 * SortModules builds a graph from After, Before and AfterAll attributes, stops with a logged error
 * on any cycle, and otherwise reports a rank for each type through a callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FrameworkNs.IoC;
using FrameworkNs.UtilitiesNs;
using UnityEngine;

namespace FrameworkNs {
    [Service(isSingleton: true, typeof(IModuleRepertory))]
    internal class InternalModuleRepertory : IModuleRepertory {
        /// <summary>
        /// This field is static, so every instance shares it and a second construction scans into
        /// the same sets; the HashSet keeps a type from being listed twice in one scene.
        /// </summary>
        private static Dictionary<int, HashSet<Type>> sceneModuleDict = new Dictionary<int, HashSet<Type>>();
        /// <summary>
        /// Nodes holds the nodes this type must come after, so an edge from A to B means B ranks
        /// ahead of A.
        /// </summary>
        private class Node {
            public Type Type;
            public HashSet<Node> Nodes = new HashSet<Node>();
            public Node(Type type) {
                this.Type = type;
            }
        }

        public InternalModuleRepertory() {
            this.CollectionModules();
            this.PostProcess();
        }

        private void PostProcess() {
            // Without a -1 set there is nothing to share, and its members are merged only into
            // sets that already exist at this point.
            if (!sceneModuleDict.TryGetValue(-1, out var allSceneModuleTypes)) {
                return;
            }

            foreach (var kv in sceneModuleDict) {
                var types = kv.Value;
                if (ReferenceEquals(types, allSceneModuleTypes)) {
                    continue;
                }

                foreach (var type in allSceneModuleTypes) {
                    types.Add(type);
                }
            }
        }

        private void CollectionModules() {
            var assemblies = new List<Assembly>(AppDomain.CurrentDomain.GetAssemblies());
            var moduleTypeBase = typeof(IModule);
            foreach (var assembly in assemblies) {
                var types = assembly.GetTypes();
                foreach (var type in types) {
                    // Interfaces count as abstract, so IModule itself and any derived interfaces
                    // are skipped along with abstract classes.
                    if (type.IsAbstract) {
                        continue;
                    }

                    if (!moduleTypeBase.IsAssignableFrom(type)) {
                        continue;
                    }

                    this.AddModule(type);
                }
            }
        }

        private void AddModule(Type moduleType) {
            var hasScenes = false;
            var attrs = moduleType.GetCustomAttributes<ModuleSceneAttribute>();
            foreach (var attr in attrs) {
                // A type can carry several ModuleSceneAttributes, and each non-empty one adds the
                // type to every scene it lists. Attributes listing scenes 1 and 2 put the type in
                // both sets and not in scene 0.
                if (attr.Scenes == null || attr.Scenes.Length == 0) {
                    continue;
                }

                hasScenes = true;
                for (var i = 0; i < attr.Scenes.Length; i++) {
                    var scene = attr.Scenes[i];
                    if (!sceneModuleDict.TryGetValue(scene, out var types)) {
                        types = new HashSet<Type>();
                        sceneModuleDict[scene] = types;
                    }

                    types.Add(moduleType);
                }
            }

            if (hasScenes) {
                return;
            }

            if (!sceneModuleDict.TryGetValue(0, out var scene0Types)) {
                scene0Types = new HashSet<Type>();
                sceneModuleDict[0] = scene0Types;
            }

            scene0Types.Add(moduleType);
        }

        public ICollection<Type> GetModuleTypes(int moduleScene) {
            if (sceneModuleDict.TryGetValue(moduleScene, out var moduleTypeList)) {
                // Returns the stored set itself, not a copy, so any change a caller makes reaches
                // every later lookup.
                return moduleTypeList;
            }

            if (sceneModuleDict.TryGetValue(-1, out var moduleTypeAllSceneList)) {
                return moduleTypeAllSceneList;
            }

            return Array.Empty<Type>();
        }

        public void SortModules(IEnumerable<Type> types, Action<Type, int> typePriority) {
            var typeToNode = types.ToDictionary(
                type => type,
                type => new Node(type));
            
            foreach (var (type, curNode) in typeToNode) {
                // Inherited attributes are read too, and After or Before targets outside the given
                // types are ignored.
                var attrs = type.GetCustomAttributes(true);
                foreach (var attr in attrs) {
                    switch (attr) {
                        case AfterAttribute after: {
                            foreach (var afterType in after.Types) {
                                if (typeToNode.TryGetValue(afterType, out var node)) {
                                    curNode.Nodes.Add(node);
                                }
                            }

                            break;
                        }
                        case BeforeAttribute before: {
                            foreach (var beforeType in before.Types) {
                                if (typeToNode.TryGetValue(beforeType, out var node)) {
                                    node.Nodes.Add(curNode);
                                }
                            }

                            break;
                        }
                        case AfterAllAttribute:
                            // AfterAll makes this type depend on every other type, so two AfterAll
                            // types in one set form a cycle.
                            curNode.Nodes.AddRange(
                                typeToNode.Where(tmp => tmp.Value != curNode)
                                    .Select(tmp => tmp.Value));
                            break;
                    }
                }
            }

            var hasCircle = false;
            // Each node is checked on its own, so every node on a cycle logs that cycle again.
            // When any cycle is found, no rank is reported at all.
            foreach (var kv in typeToNode) {
                var pathList = new LinkedList<Node>();
                if (CheckCircle(kv.Value, pathList)) {
                    Debug.LogError(string.Join("->", pathList.Select(t => t.Type.Name)));
                    hasCircle = true;
                }
            }

            if (hasCircle) {
                return;
            }

            var depths = new Dictionary<Node, int>();
            NormalizeDepth(typeToNode.Values, depths);

            if (typePriority is not null) {
                var i = 0;
                // Nodes that more types depend on collect higher counts and get lower ranks. For
                // example, "A after B" gives A.Nodes = {B}. Walking A sets A=1 and B=1, then
                // visiting B makes B=2, so B gets rank 0 and A gets rank 1.
                foreach (var v in typeToNode.Values.OrderByDescending((v) => depths[v])) {
                    typePriority(v.Type, i++);
                }
            }
        }

        private static bool CheckCircle(Node node, LinkedList<Node> path) {
            return CheckCircle(node, node, path);
        }

        private static bool CheckCircle(Node node, Node startNode, LinkedList<Node> path) {
            // The path is never trimmed on backtracking, so it doubles as a visited set, and the
            // logged chain also lists dead-end nodes reached before the cycle closed.
            if (path.Contains(node)) {
                return false;
            }

            path.AddLast(node);
            foreach (var childNode in node.Nodes) {
                if (childNode == startNode) {
                    path.AddLast(childNode);
                    return true;
                }

                if (CheckCircle(childNode, startNode, path)) {
                    return true;
                }
            }

            return false;
        }

        private static void NormalizeDepth(IReadOnlyCollection<Node> nodes, Dictionary<Node, int> depths) {
            foreach (var node in nodes) {
                // Each visit adds one to a node, and each child visit recurses into that child's
                // dependencies, so counts flow down to the deepest prerequisites. A cycle would
                // make this recursion endless, which is why cycles are rejected first.
                if (!depths.TryGetValue(node, out _)) {
                    depths[node] = 0;
                }

                depths[node]++;
                foreach (var childNode in node.Nodes) {
                    if (!depths.TryGetValue(childNode, out _)) {
                        depths[childNode] = 0;
                    }

                    depths[childNode]++;
                    NormalizeDepth(childNode.Nodes, depths);
                }
            }
        }
    }
}
