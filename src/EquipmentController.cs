/*
 * Equipment canvas controller adding nothing to BasicCanvasController.
 */
using UnityEngine;

public class EquipmentController : BasicCanvasController {
}
