/*
 * Base for attribute sets for one type of map object. It holds every visualizable attribute and a
 * proxy that forwards all queries to whichever attribute is active. Activate retargets the proxy
 * by name and raises Changed only when the target or the parameters differ. Refresh raises Changed
 * every time so that listeners redraw. A theme switch reapplies the current name and parameters
 * through the same change check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorvorio.Pres.Attributes.Coloring;
using Dorvorio.Pres.MapObjects;
using Dorvorio.Pres.Utils;
using Dorvorio.Pres.Utils.Collections;
using Dorvorio.Startup;
using UnityEngine;
namespace Dorvorio.Pres.Attributes
{
    public abstract class Attributes<TOwner> : IAttributes<TOwner>
    {
        private readonly IVisualizableAttribute<TOwner>[] _all;
        private readonly ProxyActiveVisualizableAttribute _active;
        public string[] Names => _all.Select(x => x.Name).ToArray();
        public IVisualizableAttribute<TOwner>[] All => _all;
        public IActiveVisualizableAttribute<TOwner> Active => _active;

        protected Attributes(params IVisualizableAttribute<TOwner>[] all)
        {
            _all = all;
            // The proxy immediately targets the first attribute, so at least one attribute must be
            // passed; First throws on an empty array.
            _active = new ProxyActiveVisualizableAttribute(all, "");
        }

        public void Activate(string attributeName, string[] attributeParams)
        {
            _active.ReTargetTo(attributeName, attributeParams);
        }
        public void Refresh()
        {
            _active.Refresh();
        }

        private class ProxyActiveVisualizableAttribute : IActiveVisualizableAttribute<TOwner>
        {
            public event Action<string, string[]> Changed;
            /// <summary>
            /// Always true, so the wrapper collects used colours through the proxy even when the
            /// target's own flag is false.
            /// </summary>
            public bool UseUsedColors { get; } = true;
            public string Name { get; private set; }
            public string[] Params { get; private set; }
            public IEnumerable<INamedColor> PossibleNamedColors => _target.PossibleNamedColors;
            public IEnumerable<INamedColor> UsedNamedColors => _target.UsedNamedColors;

            private readonly IVisualizableAttribute<TOwner>[] _all;
            private IVisualizableAttribute<TOwner> DefaultAttribute => _all.First();
            private IVisualizableAttribute<TOwner> _target;

            public ProxyActiveVisualizableAttribute(IVisualizableAttribute<TOwner>[] all, string name)
            {
                _all = all;
                Name = name;
                // _target is still null here, so the change check passes: the first attribute
                // becomes the target with empty parameters, and Name becomes its name in place of
                // the empty string.
                ReTargetTo(DefaultAttribute.Name);
                ApplicationSettings.OnSetTheme += _ => ReTargetTo(Name, Params);
            }

            public Color[] ColorsFrom(TOwner owner, params string[] parameters) =>
                _target.ColorsFrom(owner, parameters);
            public Material MaterialFrom(TOwner owner, params string[] parameters) =>
                _target.MaterialFrom(owner, parameters);

            public MaterialType GetMaterialType(Color[] colors) => _target.GetMaterialType(colors);

            public MaterialProperties GetMaterialProperties(TOwner owner, params string[] parameters)
                => _target.GetMaterialProperties(owner, parameters);

            public void ReTargetTo(string attributeName, params string[] attrParams)
            {
                // An unknown name falls back to the first attribute, but Name still records the
                // requested name. For example, Activate("Missing", p) targets _all[0] while Name
                // reads "Missing".
                IVisualizableAttribute<TOwner> newTarget = _all.FirstOrDefault(x => x.Name == attributeName) ?? DefaultAttribute;
                if(_target != newTarget || !Params.EqualsCollection(attrParams))
                {
                    _target = newTarget;
                    Name = attributeName;
                    Params = attrParams;
                    Changed?.Invoke(attributeName, attrParams);
                }
            }
            /// <summary>
            /// Raises Changed with the current state even when nothing changed, so listeners can
            /// rebuild their materials.
            /// </summary>
            public void Refresh() => Changed?.Invoke(Name, Params);
            public void TryClearUsedColors() { }
        }
    }
}
