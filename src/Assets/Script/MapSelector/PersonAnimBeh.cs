/*
 * Forwards six private, parameterless methods, reachable only by name (for example from animation
 * events), to the PersonBeh in Person, which shows sprite 0 to 5.
 */
using UnityEngine;

public class PersonAnimBeh : MonoBehaviour
{
	public PersonBeh Person;
	
	private void anim0()
	{
		Person.anim0();
	}
	private void anim1()
	{
		Person.anim1();
	}
	private void anim2()
	{
		Person.anim2();
	}
	private void anim3()
	{
		Person.anim3();
	}
	private void anim4()
	{
		Person.anim4();
	}
	private void anim5()
	{
		Person.anim5();
	}
}
