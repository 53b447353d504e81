public class SuitTemplate {
	public string texPath;
}
