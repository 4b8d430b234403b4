/*
 * Holds the scene references to the caravan model, view and controller.
 */
using UnityEngine;

public class CaravanManager : MonoBehaviour {

    public CaravanModel model;
    public CaravanView view;
    public CaravanController controller;
}
