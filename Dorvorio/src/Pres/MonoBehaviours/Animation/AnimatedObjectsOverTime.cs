/*
 * Drops a set of child objects into place one after another when this object's collider starts to
 * overlap the camera's collider. Start records each direct child of ObjectRoot with its world
 * position, stores the original MeshRenderer materials of it and its descendants, and swaps them
 * for transparent Fade copies. Update starts the sequence once each time the overlap begins. The
 * coroutine then lifts each child in order by _offsetHeight, tweens it down to its recorded
 * position and fades its materials back in. TriggerZone can start the same sequence from another
 * collider.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Dorvorio.Pres.Factories;
using Dorvorio.Pres.MonoBehaviours.Navigation;
using Dorvorio.Pres.Utils;

using UnityEngine;

namespace Dorvorio.Pres.MonoBehaviours.Animation
{
    public class AnimatedObjectsOverTime : MonoBehaviour
    {
        [SerializeField] [Space(20)] private float _timeBeforeStart = 0;
        /// <summary>
        /// Passed to DOMove and DOFade as the tween duration in seconds.
        /// </summary>
        [SerializeField] private float _animationSpeed;
        [SerializeField] private float _offsetHeight;
        [SerializeField] private float _timeBetweenObject;

        [SerializeField] [Space(10)] private Ease _easeMode;

        public Transform ObjectRoot;
        private List<Transform> _objectsToAnimate;
        /// <summary>
        /// Keys are GameObjects whose renderer material was captured in Start; DropObject fades
        /// only objects found here.
        /// </summary>
        private Dictionary<GameObject, Material> _originalObjectMaterials;
        private Dictionary<Transform, Vector3> _restingPositions;
        public float AnimationSpeed => _animationSpeed;
        private Collider _collider;
        private  bool _hasCollided = false;


        public void Start()
        {
           _collider = GetComponent<Collider>();
           // As a trigger the collider is only used for the bounds test below and doesn't block
           // physics.
           _collider.isTrigger = true;
           _hasCollided = false;

            _objectsToAnimate = new List<Transform>();
            _originalObjectMaterials = new Dictionary<GameObject, Material>();
            _restingPositions = new Dictionary<Transform, Vector3>();
            // Enumerating a Transform visits only its direct children, so these are the objects
            // dropped, in hierarchy order.
            foreach (Transform objectTransform in ObjectRoot)
            {
                _objectsToAnimate.Add(objectTransform);
                _restingPositions[objectTransform] = objectTransform.position;

                if (objectTransform.gameObject.HasComponent<MeshRenderer>())
                {
                    _originalObjectMaterials.Add(objectTransform.gameObject, objectTransform.GetComponent<MeshRenderer>().material);
                }

                if (objectTransform.childCount > 0)
                {
                    var childObjects = FindAllChildObjectsRecursively(objectTransform);
                    foreach (Transform childTransform in childObjects)
                    {
                        // GetComponentsInChildren includes the root itself, which the previous
                        // check already handled.
                        if (childTransform != objectTransform && childTransform.gameObject.HasComponent<MeshRenderer>())
                        {
                            _originalObjectMaterials.Add(childTransform.gameObject, childTransform.GetComponent<MeshRenderer>().material);
                        }
                    }
                }

                // Every renderer captured so far gets a Fade material with the original texture
                // and zero alpha; the dictionary keeps the original material, so each copy is
                // built from it.
                foreach (var originalObject in _originalObjectMaterials)
                {

                    var texture = originalObject.Value.mainTexture;
                    var transparentMaterial = MaterialFactory.Standard(originalObject.Value.color.Alpha(0), StandardShaderUtils.BlendMode.Fade);
                    transparentMaterial.mainTexture = texture;
                    originalObject.Key.GetComponent<MeshRenderer>().material = transparentMaterial;
                }

            }
        }

        private List<Transform> FindAllChildObjectsRecursively(Transform root)
        {
            // GetComponentsInChildren returns the root and all active descendants.
            return root.GetComponentsInChildren<Transform>().ToList();
        }

        public void Update()
        {
            // Edge-triggered: the animation starts once when the overlap begins and is re-armed
            // only after it ends.
            if (IsColliding() && !_hasCollided)
            {
                StartAnimation();
                _hasCollided = true;
            }

            if (!IsColliding() && _hasCollided)
            {
                _hasCollided = false;
            }


        }

        private bool IsColliding()
        {
            return _collider.bounds.Intersects(CameraManager.Instance.UtmCamera.Camera.GetComponent<Collider>().bounds);
        }

        private void SetMaterialAlphaZero()
        {
            foreach (var originalObject in _originalObjectMaterials)
            {
                // A near-zero duration makes the fade to transparent effectively immediate.
                originalObject.Key.GetComponent<MeshRenderer>().material.DOFade(0,0.0001f);
            }
        }

        public void StartAnimation()
        {
            // Stops a running sequence so a restart begins from the first object.
            StopAllCoroutines();
            StartCoroutine(AnimateObject());
        }

        private IEnumerator AnimateObject()
        {
            SetMaterialAlphaZero();
            int counter = 0;
            yield return new WaitForSeconds(_timeBeforeStart);

            // With no objects the loop doesn't run. With three objects, _timeBeforeStart 1 and
            // _timeBetweenObject 0.5, drops begin at 1.5, 2.0 and 2.5 seconds.
            while (counter <= _objectsToAnimate.Count - 1)
            {
                yield return new WaitForSeconds(_timeBetweenObject);
                DropObject(_objectsToAnimate[counter]);

                counter++;
            }
        }

        private void DropObject(Transform objectToDrop)
        {
            // The resting position is captured in Start, so the tween returns the object to
            // where it was.
            objectToDrop.DOKill();
            var defaultPosition = _restingPositions[objectToDrop];
            var newPositionAbove = new Vector3(defaultPosition.x,
                defaultPosition.y + _offsetHeight,
                defaultPosition.z);

            // Moves the object up by _offsetHeight so the tween below can bring it down onto its
            // resting position.
            objectToDrop.transform.position = newPositionAbove;

            objectToDrop.DOMove(defaultPosition, _animationSpeed)
                .SetEase(_easeMode);

            // Fades the object and each captured descendant back to full alpha over the same time
            // as the move.
            if (_originalObjectMaterials.ContainsKey(objectToDrop.gameObject))
            {
                objectToDrop.GetComponent<MeshRenderer>().material.DOFade(1, _animationSpeed);
            }


            if (objectToDrop.childCount > 0)
            {
                var childObjects = FindAllChildObjectsRecursively(objectToDrop);
                foreach (Transform childTransform in childObjects)
                {
                    if (_originalObjectMaterials.ContainsKey(childTransform.gameObject)) 
                    {
                        childTransform.gameObject.GetComponent<MeshRenderer>().material.DOFade(1, _animationSpeed);


                    }
                }
            }

            
        }
    }
}
