/*
 * Tree is a DestructableEntity that adds no members of its own.
 */
using DG.Tweening;
using UnityEngine;

public class Tree : DestructableEntity
{
}
