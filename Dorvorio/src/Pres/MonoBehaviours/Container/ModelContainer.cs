/*
 * Holds Inspector-assigned references to facility model prefabs, together with helicopter and
 * ocean objects and a facility circle sprite. It also holds the cluster renderer prefab, a
 * sub-surface cylinder, a skybox-changing object, an edit-view indicator, and globe and map pin
 * prefabs. Every field is public and filled in the Unity Inspector. Nothing in the class loads,
 * checks or instantiates them, so an unassigned field stays null for whatever code reads it.
 */
using Dorvorio.Pres.MonoBehaviours.Map.Content.Clusters;
using Dorvorio.Pres.MonoBehaviours.Map.MapTools;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.MonoBehaviours.UI.Views.PolygonEditView;
using Dorvorio.Pres.Temp;
using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Container
{
    public class ModelContainer : MonoBehaviour
    {
        /// <summary>
        /// Header attributes only group the fields in the Inspector; they have no effect at
        /// runtime.
        /// </summary>
        [Header("Facilities")]
        public GameObject StandardConcreteStructureModel;
        public GameObject StandardCondeep3ShaftsModel;
        public GameObject StandardCondeep4ShaftsModel;
        public GameObject StandardCondeepMonoshaftModel;
        public GameObject StandardDorisModel;
        public GameObject StandardFpsoModel;
        public GameObject StandardFsuModel;
        public GameObject StandardJacket4LegsModel;
        public GameObject StandardJacket6LegsModel;
        public GameObject StandardJacket8LegsModel;
        public GameObject StandardJacket12LegsModel;
        public GameObject StandardJacketTripodModel;
        public GameObject StandardLandfallModel;
        public GameObject StandardLoadingSystemModel;
        public GameObject StandardMonotowerModel;
        public GameObject StandardMopuStorModel;
        public GameObject StandardMultiWellTemplateModel;
        public GameObject StandardOnshoreFacilityModel;
        public GameObject StandardSemisubConcreteModel;
        public GameObject StandardSemisubSteelModel;
        public GameObject StandardSingleWellTemplateModel;
        public GameObject StandardSparModel;
        public GameObject StandardSubseaStructureModel;
        public GameObject StandardTlpConcreteModel;
        public GameObject StandardTlpSteelModel;
        public GameObject StandardErbModel;
        public GameObject StandardHelicopterModel;
        public GameObject ScaleableOcean;
        public Sprite FacilityCircleSprite;

        [Header("Clusters")]
        public ClusterRenderer ClusterPrefab;
        
        [Header("Prefabs")] 
        public SubSurfaceCylinder SubSurfCylinder;
        public ChangeSkyboxMaterial ChangeSkyboxMaterialObject;
        public EditViewInteractionBlock EditViewIndicatorPrefab;
        
        [Header("Custom pins")] 
        public GlobePinPrefab GlobePinPrefab;
        public MapPinPrefab MapPinPrefab;
    }
}
